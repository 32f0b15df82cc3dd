/*
 * Creates a new DefaultMailer on each CreateMailer call.
 */
namespace GalbeRel.AutomationCore.Mail
{
    public class DefaultMailerFactory : IMailerFactory
    {
        #region IMailerFactory Members

        public IMailer CreateMailer()
        {
            return new DefaultMailer();
        }

        #endregion
    }
}
