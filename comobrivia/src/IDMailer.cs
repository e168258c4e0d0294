using System;
using System.Net;
using System.Net.Mail;

namespace com.obrivia
{
    /// <summary>
    /// An e-mail message and the SMTP relay that sends it (System.Net.Mail). Without
    /// SetRelayServer the relay comes from the configuration (system.net/mailSettings).
    /// </summary>
    public class IDMailer
    {
        public string FromAddress = "";
        public string Subject = "";
        public string Body = "";
        private MailMessage Msg = new MailMessage();
        private string RelayHost;
        private int RelayPort = 25;
        private NetworkCredential Credentials;

        /// <summary>
        /// Server is "host" or "host:port"; an empty user sends without authentication
        /// </summary>
        public void SetRelayServer(string Server, string UserName, string Password)
        {
            int p = Server.LastIndexOf(':');
            RelayHost = p > 0 ? Server.Substring(0, p) : Server;
            if (p > 0) RelayPort = int.Parse(Server.Substring(p + 1));
            Credentials = string.IsNullOrEmpty(UserName) ? null : new NetworkCredential(UserName, Password);
        }

        public void AddToAddress(string Address)
        {
            Msg.To.Add(Address);
        }

        public void AddReplyToAddress(string Address)
        {
            Msg.ReplyToList.Add(Address);
        }

        public void AddAttachment(string FileName)
        {
            Msg.Attachments.Add(new Attachment(FileName));
        }

        public void SendMail()
        {
            if (FromAddress.Length > 0) Msg.From = new MailAddress(FromAddress); // else the configuration's from
            Msg.Subject = Subject;
            Msg.Body = Body;
            using (SmtpClient smtp = RelayHost == null ? new SmtpClient() : new SmtpClient(RelayHost, RelayPort))
            {
                if (Credentials != null) smtp.Credentials = Credentials;
                smtp.Send(Msg);
            }
            Msg.Dispose(); // frees the attachments' files, which the caller deletes next
        }
    }
}
