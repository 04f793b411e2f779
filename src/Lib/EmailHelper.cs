/*
 * Sends an HTML-bodied mail through the given SMTP host, and skips the send when the host string
 * is empty.
 */
using System.Net.Mail;

namespace WeldeMex.WelleRix.Lib {
  public class EmailHelper {
    public static void SendEmail(string subject, string body, string to, string from, string smtpServer) {
      try {
        using (MailMessage message = new MailMessage(from, to, subject, body)) {
          message.IsBodyHtml = true;
          if (smtpServer != string.Empty) {
            using (SmtpClient client = new SmtpClient(smtpServer)) {
              client.Send(message);
            }
          }
        }
      } catch {
      }
    }
  }
}
