/*
 * Base for a job runner that owns one external process: the constructor prepares it with exit
 * events enabled, the exit disposes the wrapper, Start launches it and discards the process if
 * launching throws, and Kill ends it only while it is still running. Subclasses supply RunJob.
 */
using System;
using System.Diagnostics;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Standalone.ApplicationManager
{
	public abstract class AbstractApplication : AbstractDisposable2, IApplication
	{
		private Job job;
		private Process process;

		public abstract bool RunJob(Job job);

		protected AbstractApplication(ProcessStartInfo startInfo)
		{
			process = new Process();
			process.StartInfo = startInfo;
			// Without this, Process raises no Exited event and the exit-triggered disposal never
			// happens.
			process.EnableRaisingEvents = true;

			process.Exited += new EventHandler(OnProcessExited);
		}

		private void OnProcessExited(object sender, EventArgs e)
		{
			Dispose();
		}

		protected override void DoDispose()
		{
			// Disposal, a failed Start and Kill all lock on this instance, so a process exit
			// racing with Kill sees either the live process or null.
			lock(this)
			{
				if(process != null)
				{
					process.Exited -= new EventHandler(OnProcessExited);
					process.Dispose();
					process = null;
				}
			}
		}

		#region Properties

		public Job Job
		{
			get { return job; }
			set { job = value; }
		}

		public Process Process
		{
			get { return process; }
		}

		#endregion
		#region Methods

		public bool Start()
		{
			bool result = false;

			try
			{
				Logger.Information("Starting " + process.StartInfo.FileName + " with arguments : " + process.StartInfo.Arguments);
				result = process.Start();
			}
			catch(Exception ex)
			{
				Logger.Error(ex.ToString());
				lock(this)
				{
					process.Dispose();
					process = null;
				}
			}
			return result;
		}

		public bool Kill()
		{
			bool result = false;

			try
			{
				lock(this)
				{
					if(process != null && !process.HasExited)
					{
						Logger.Warning("Forcibly killing process  '" + job.Name + "'");
						process.Kill();
						// True only when a kill was issued; a missing or already exited process
						// gives false, and a thrown error is logged and also gives false.
						result = true;
					}
				}
			}
			catch(Exception ex)
			{
				Logger.Error(ex);
			}
			return result;
		}

		#endregion
		
	}
}
