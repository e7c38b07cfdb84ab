/*
 * An immutable mail item. A null subject or body becomes an empty string, while the id is kept as
 * given.
 */
namespace Zenmetor.LocalMail {
    public class Message
    {
        public readonly string id;
        public readonly string subject;
        public readonly string body;

        public Message(string id, string subject, string body)
        {
            this.id = id;
            this.subject = subject ?? string.Empty;
            this.body = body ?? string.Empty;
        }
    }
}
