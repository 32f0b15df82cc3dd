using System;
using System.Windows.Forms;

namespace GalbeRel.ConfigureJobServer
{
    partial class ConfiguratorUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.integratedJobServerLabel = new System.Windows.Forms.Label();
            this.integratedJobServerCheckBox = new System.Windows.Forms.CheckBox();
            this.optionsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.topLevelFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.xmlCommandPortPanel = new System.Windows.Forms.Panel();
            this.xmlCommandPortLabel = new System.Windows.Forms.Label();
            this.xmlCommandPortTextBox = new System.Windows.Forms.TextBox();
            this.fileTransferPortPanel = new System.Windows.Forms.Panel();
            this.fileTransferPortLabel = new System.Windows.Forms.Label();
            this.fileTransferPortTextBox = new System.Windows.Forms.TextBox();
            this.dataDirectoryPanel = new System.Windows.Forms.Panel();
            this.dataDirectoryLabel = new System.Windows.Forms.Label();
            this.dataDirectoryTextBox = new System.Windows.Forms.TextBox();
            this.smtpPanel = new System.Windows.Forms.Panel();
            this.smtpPortLabel = new System.Windows.Forms.Label();
            this.smtpPortTextBox = new System.Windows.Forms.TextBox();
            this.smtpHostLabel = new System.Windows.Forms.Label();
            this.smtpHostTextBox = new System.Windows.Forms.TextBox();
            this.checkSystemPanel = new System.Windows.Forms.Panel();
            this.checkSystemLabel = new System.Windows.Forms.Label();
            this.checkSystemCheckBox = new System.Windows.Forms.CheckBox();
            this.integratedJobServerPanel = new System.Windows.Forms.Panel();
            this.genericJobTypesPanel = new System.Windows.Forms.Panel();
            this.genericJobTypesLabel = new System.Windows.Forms.Label();
            this.genericJobTypesTextBox = new System.Windows.Forms.TextBox();
            this.bottomPanel.SuspendLayout();
            this.optionsPanel.SuspendLayout();
            this.topLevelFlowPanel.SuspendLayout();
            this.xmlCommandPortPanel.SuspendLayout();
            this.fileTransferPortPanel.SuspendLayout();
            this.dataDirectoryPanel.SuspendLayout();
            this.smtpPanel.SuspendLayout();
            this.checkSystemPanel.SuspendLayout();
            this.integratedJobServerPanel.SuspendLayout();
            this.genericJobTypesPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(351, 11);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(56, 19);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(283, 11);
            this.btnOK.Margin = new System.Windows.Forms.Padding(2);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(56, 19);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.btnCancel);
            this.bottomPanel.Controls.Add(this.btnOK);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 266);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(411, 41);
            this.bottomPanel.TabIndex = 14;
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(411, 0);
            this.flowLayoutPanel.TabIndex = 18;
            // 
            // integratedJobServerLabel
            // 
            this.integratedJobServerLabel.AutoSize = true;
            this.integratedJobServerLabel.Location = new System.Drawing.Point(17, 5);
            this.integratedJobServerLabel.Name = "integratedJobServerLabel";
            this.integratedJobServerLabel.Size = new System.Drawing.Size(109, 13);
            this.integratedJobServerLabel.TabIndex = 21;
            this.integratedJobServerLabel.Text = "Integrated Job Server";
            // 
            // integratedJobServerCheckBox
            // 
            this.integratedJobServerCheckBox.AutoSize = true;
            this.integratedJobServerCheckBox.Location = new System.Drawing.Point(136, 5);
            this.integratedJobServerCheckBox.Name = "integratedJobServerCheckBox";
            this.integratedJobServerCheckBox.Size = new System.Drawing.Size(15, 14);
            this.integratedJobServerCheckBox.TabIndex = 20;
            this.integratedJobServerCheckBox.UseVisualStyleBackColor = true;
            // 
            // optionsPanel
            // 
            this.optionsPanel.AutoSize = true;
            this.optionsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.optionsPanel.Controls.Add(this.topLevelFlowPanel);
            this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.optionsPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.optionsPanel.Location = new System.Drawing.Point(0, 0);
            this.optionsPanel.Name = "optionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(411, 266);
            this.optionsPanel.TabIndex = 20;
            // 
            // topLevelFlowPanel
            // 
            this.topLevelFlowPanel.Controls.Add(this.xmlCommandPortPanel);
            this.topLevelFlowPanel.Controls.Add(this.fileTransferPortPanel);
            this.topLevelFlowPanel.Controls.Add(this.dataDirectoryPanel);
            this.topLevelFlowPanel.Controls.Add(this.smtpPanel);
            this.topLevelFlowPanel.Controls.Add(this.checkSystemPanel);
            this.topLevelFlowPanel.Controls.Add(this.integratedJobServerPanel);
            this.topLevelFlowPanel.Controls.Add(this.genericJobTypesPanel);
            this.topLevelFlowPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.topLevelFlowPanel.Location = new System.Drawing.Point(3, 3);
            this.topLevelFlowPanel.Name = "topLevelFlowPanel";
            this.topLevelFlowPanel.Size = new System.Drawing.Size(404, 258);
            this.topLevelFlowPanel.TabIndex = 23;
            // 
            // xmlCommandPortPanel
            // 
            this.xmlCommandPortPanel.Controls.Add(this.xmlCommandPortLabel);
            this.xmlCommandPortPanel.Controls.Add(this.xmlCommandPortTextBox);
            this.xmlCommandPortPanel.Location = new System.Drawing.Point(3, 3);
            this.xmlCommandPortPanel.Name = "xmlCommandPortPanel";
            this.xmlCommandPortPanel.Size = new System.Drawing.Size(227, 30);
            this.xmlCommandPortPanel.TabIndex = 0;
            // 
            // xmlCommandPortLabel
            // 
            this.xmlCommandPortLabel.AutoSize = true;
            this.xmlCommandPortLabel.Location = new System.Drawing.Point(20, 8);
            this.xmlCommandPortLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.xmlCommandPortLabel.Name = "xmlCommandPortLabel";
            this.xmlCommandPortLabel.Size = new System.Drawing.Size(76, 13);
            this.xmlCommandPortLabel.TabIndex = 16;
            this.xmlCommandPortLabel.Text = "Command Port";
            // 
            // xmlCommandPortTextBox
            // 
            this.xmlCommandPortTextBox.Location = new System.Drawing.Point(134, 5);
            this.xmlCommandPortTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.xmlCommandPortTextBox.Name = "xmlCommandPortTextBox";
            this.xmlCommandPortTextBox.Size = new System.Drawing.Size(45, 20);
            this.xmlCommandPortTextBox.TabIndex = 17;
            // 
            // fileTransferPortPanel
            // 
            this.fileTransferPortPanel.Controls.Add(this.fileTransferPortLabel);
            this.fileTransferPortPanel.Controls.Add(this.fileTransferPortTextBox);
            this.fileTransferPortPanel.Location = new System.Drawing.Point(3, 39);
            this.fileTransferPortPanel.Name = "fileTransferPortPanel";
            this.fileTransferPortPanel.Size = new System.Drawing.Size(227, 30);
            this.fileTransferPortPanel.TabIndex = 1;
            // 
            // fileTransferPortLabel
            // 
            this.fileTransferPortLabel.AutoSize = true;
            this.fileTransferPortLabel.Location = new System.Drawing.Point(20, 8);
            this.fileTransferPortLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fileTransferPortLabel.Name = "fileTransferPortLabel";
            this.fileTransferPortLabel.Size = new System.Drawing.Size(87, 13);
            this.fileTransferPortLabel.TabIndex = 20;
            this.fileTransferPortLabel.Text = "File Transfer Port";
            // 
            // fileTransferPortTextBox
            // 
            this.fileTransferPortTextBox.Location = new System.Drawing.Point(134, 5);
            this.fileTransferPortTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.fileTransferPortTextBox.Name = "fileTransferPortTextBox";
            this.fileTransferPortTextBox.Size = new System.Drawing.Size(45, 20);
            this.fileTransferPortTextBox.TabIndex = 21;
            // 
            // dataDirectoryPanel
            // 
            this.dataDirectoryPanel.Controls.Add(this.dataDirectoryLabel);
            this.dataDirectoryPanel.Controls.Add(this.dataDirectoryTextBox);
            this.dataDirectoryPanel.Location = new System.Drawing.Point(3, 75);
            this.dataDirectoryPanel.Name = "dataDirectoryPanel";
            this.dataDirectoryPanel.Size = new System.Drawing.Size(385, 30);
            this.dataDirectoryPanel.TabIndex = 2;
            // 
            // dataDirectoryLabel
            // 
            this.dataDirectoryLabel.AutoSize = true;
            this.dataDirectoryLabel.Location = new System.Drawing.Point(17, 7);
            this.dataDirectoryLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.dataDirectoryLabel.Name = "dataDirectoryLabel";
            this.dataDirectoryLabel.Size = new System.Drawing.Size(75, 13);
            this.dataDirectoryLabel.TabIndex = 22;
            this.dataDirectoryLabel.Text = "Data Directory";
            // 
            // dataDirectoryTextBox
            // 
            this.dataDirectoryTextBox.Location = new System.Drawing.Point(134, 4);
            this.dataDirectoryTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.dataDirectoryTextBox.Name = "dataDirectoryTextBox";
            this.dataDirectoryTextBox.Size = new System.Drawing.Size(233, 20);
            this.dataDirectoryTextBox.TabIndex = 24;
            // 
            // smtpPanel
            // 
            this.smtpPanel.Controls.Add(this.smtpPortLabel);
            this.smtpPanel.Controls.Add(this.smtpPortTextBox);
            this.smtpPanel.Controls.Add(this.smtpHostLabel);
            this.smtpPanel.Controls.Add(this.smtpHostTextBox);
            this.smtpPanel.Location = new System.Drawing.Point(3, 111);
            this.smtpPanel.Name = "smtpPanel";
            this.smtpPanel.Size = new System.Drawing.Size(385, 30);
            this.smtpPanel.TabIndex = 3;
            // 
            // smtpPortLabel
            // 
            this.smtpPortLabel.AutoSize = true;
            this.smtpPortLabel.Location = new System.Drawing.Point(290, 9);
            this.smtpPortLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.smtpPortLabel.Name = "smtpPortLabel";
            this.smtpPortLabel.Size = new System.Drawing.Size(26, 13);
            this.smtpPortLabel.TabIndex = 27;
            this.smtpPortLabel.Text = "Port";
            // 
            // smtpPortTextBox
            // 
            this.smtpPortTextBox.Location = new System.Drawing.Point(325, 6);
            this.smtpPortTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.smtpPortTextBox.Name = "smtpPortTextBox";
            this.smtpPortTextBox.Size = new System.Drawing.Size(42, 20);
            this.smtpPortTextBox.TabIndex = 26;
            // 
            // smtpHostLabel
            // 
            this.smtpHostLabel.AutoSize = true;
            this.smtpHostLabel.Location = new System.Drawing.Point(17, 9);
            this.smtpHostLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.smtpHostLabel.Name = "smtpHostLabel";
            this.smtpHostLabel.Size = new System.Drawing.Size(62, 13);
            this.smtpHostLabel.TabIndex = 23;
            this.smtpHostLabel.Text = "SMTP Host";
            // 
            // smtpHostTextBox
            // 
            this.smtpHostTextBox.Location = new System.Drawing.Point(134, 6);
            this.smtpHostTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.smtpHostTextBox.Name = "smtpHostTextBox";
            this.smtpHostTextBox.Size = new System.Drawing.Size(143, 20);
            this.smtpHostTextBox.TabIndex = 25;
            // 
            // checkSystemPanel
            // 
            this.checkSystemPanel.Controls.Add(this.checkSystemLabel);
            this.checkSystemPanel.Controls.Add(this.checkSystemCheckBox);
            this.checkSystemPanel.Location = new System.Drawing.Point(3, 147);
            this.checkSystemPanel.Name = "checkSystemPanel";
            this.checkSystemPanel.Size = new System.Drawing.Size(227, 25);
            this.checkSystemPanel.TabIndex = 4;
            // 
            // checkSystemLabel
            // 
            this.checkSystemLabel.AutoSize = true;
            this.checkSystemLabel.Location = new System.Drawing.Point(17, 5);
            this.checkSystemLabel.Name = "checkSystemLabel";
            this.checkSystemLabel.Size = new System.Drawing.Size(75, 13);
            this.checkSystemLabel.TabIndex = 18;
            this.checkSystemLabel.Text = "Check System";
            // 
            // checkSystemCheckBox
            // 
            this.checkSystemCheckBox.AutoSize = true;
            this.checkSystemCheckBox.Checked = true;
            this.checkSystemCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkSystemCheckBox.Location = new System.Drawing.Point(134, 5);
            this.checkSystemCheckBox.Name = "checkSystemCheckBox";
            this.checkSystemCheckBox.Size = new System.Drawing.Size(15, 14);
            this.checkSystemCheckBox.TabIndex = 19;
            this.checkSystemCheckBox.UseVisualStyleBackColor = true;
            // 
            // integratedJobServerPanel
            // 
            this.integratedJobServerPanel.Controls.Add(this.integratedJobServerLabel);
            this.integratedJobServerPanel.Controls.Add(this.integratedJobServerCheckBox);
            this.integratedJobServerPanel.Location = new System.Drawing.Point(3, 178);
            this.integratedJobServerPanel.Name = "integratedJobServerPanel";
            this.integratedJobServerPanel.Size = new System.Drawing.Size(227, 25);
            this.integratedJobServerPanel.TabIndex = 5;
            // 
            // genericJobTypesPanel
            // 
            this.genericJobTypesPanel.Controls.Add(this.genericJobTypesLabel);
            this.genericJobTypesPanel.Controls.Add(this.genericJobTypesTextBox);
            this.genericJobTypesPanel.Location = new System.Drawing.Point(3, 209);
            this.genericJobTypesPanel.Name = "genericJobTypesPanel";
            this.genericJobTypesPanel.Size = new System.Drawing.Size(385, 30);
            this.genericJobTypesPanel.TabIndex = 6;
            // 
            // genericJobTypesLabel
            // 
            this.genericJobTypesLabel.AutoSize = true;
            this.genericJobTypesLabel.Location = new System.Drawing.Point(17, 8);
            this.genericJobTypesLabel.Name = "genericJobTypesLabel";
            this.genericJobTypesLabel.Size = new System.Drawing.Size(96, 13);
            this.genericJobTypesLabel.TabIndex = 2;
            this.genericJobTypesLabel.Text = "Generic Job Types";
            // 
            // genericJobTypesTextBox
            // 
            this.genericJobTypesTextBox.Location = new System.Drawing.Point(134, 5);
            this.genericJobTypesTextBox.Name = "genericJobTypesTextBox";
            this.genericJobTypesTextBox.Size = new System.Drawing.Size(233, 20);
            this.genericJobTypesTextBox.TabIndex = 1;
            // 
            // ConfiguratorUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 307);
            this.Controls.Add(this.optionsPanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.flowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ConfiguratorUI";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configure Job Server";
            this.bottomPanel.ResumeLayout(false);
            this.optionsPanel.ResumeLayout(false);
            this.topLevelFlowPanel.ResumeLayout(false);
            this.xmlCommandPortPanel.ResumeLayout(false);
            this.xmlCommandPortPanel.PerformLayout();
            this.fileTransferPortPanel.ResumeLayout(false);
            this.fileTransferPortPanel.PerformLayout();
            this.dataDirectoryPanel.ResumeLayout(false);
            this.dataDirectoryPanel.PerformLayout();
            this.smtpPanel.ResumeLayout(false);
            this.smtpPanel.PerformLayout();
            this.checkSystemPanel.ResumeLayout(false);
            this.checkSystemPanel.PerformLayout();
            this.integratedJobServerPanel.ResumeLayout(false);
            this.integratedJobServerPanel.PerformLayout();
            this.genericJobTypesPanel.ResumeLayout(false);
            this.genericJobTypesPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.CheckBox integratedJobServerCheckBox;
        private System.Windows.Forms.Label integratedJobServerLabel;
        private System.Windows.Forms.FlowLayoutPanel optionsPanel;
        private System.Windows.Forms.Label xmlCommandPortLabel;
        private System.Windows.Forms.CheckBox checkSystemCheckBox;
        private System.Windows.Forms.Label checkSystemLabel;
        private System.Windows.Forms.TextBox xmlCommandPortTextBox;
        private System.Windows.Forms.TextBox smtpPortTextBox;
        private System.Windows.Forms.Label fileTransferPortLabel;
        private System.Windows.Forms.Label smtpPortLabel;
        private System.Windows.Forms.TextBox fileTransferPortTextBox;
        private System.Windows.Forms.TextBox smtpHostTextBox;
        private System.Windows.Forms.Label smtpHostLabel;
        private System.Windows.Forms.TextBox dataDirectoryTextBox;
        private System.Windows.Forms.Label dataDirectoryLabel;
        private System.Windows.Forms.FlowLayoutPanel topLevelFlowPanel;
        private System.Windows.Forms.Panel xmlCommandPortPanel;
        private System.Windows.Forms.Panel fileTransferPortPanel;
        private System.Windows.Forms.Panel dataDirectoryPanel;
        private System.Windows.Forms.Panel smtpPanel;
        private System.Windows.Forms.Panel checkSystemPanel;
        private System.Windows.Forms.Panel integratedJobServerPanel;
        private System.Windows.Forms.Panel genericJobTypesPanel;
        private System.Windows.Forms.TextBox genericJobTypesTextBox;
        private System.Windows.Forms.Label genericJobTypesLabel;
    }
}
