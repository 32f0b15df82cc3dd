/*
 * Supplies the default mailer: every CreateMailer call returns a new DefaultMailer.
 */
namespace GalbeRel.AutomationCore.Mail {
    public class DefaultMailerFactory : IMailerFactory {
        #region IMailerFactory Members

        public IMailer CreateMailer() {
            return new DefaultMailer();
        }
        #endregion
    }
}
