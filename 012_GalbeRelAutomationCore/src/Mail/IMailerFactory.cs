/*
 * Factory contract through which callers obtain IMailer instances.
 */
namespace GalbeRel.AutomationCore.Mail
{
    public interface IMailerFactory
    {
        IMailer CreateMailer();
    }
}
