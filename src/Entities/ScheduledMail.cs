/*
 * Stored mail job with sender name and email, receivers held in one string, an attachment, a
 * MailStatus, the planned send time, an attempt counter and a log text.
 */
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Entities
{
    public class ScheduledMail
    {
        /// <summary>
        /// [Key] makes Id the primary key of this table.
        /// </summary>
        [Key]
        public long Id { get; set; }

        public string Subject { get; set; }

        public string Content { get; set; }

        public string NameSender { get; set; }

        public string EmailSender { get; set; }

        public string EmailReceivers { get; set; }

        public string Attachment { get; set; }

        public MailStatus Status { get; set; }

        public DateTime ScheduledSendDate { get; set; }

        public int NumberOfAttempts { get; set; }

        public string Log { get; set; }
    }
}
