/*
 * Defines Notification, a message with subject, content and category sent from one User to
 * another, optionally about an Article, with a ReadAt time. OnModelCreating configures its three
 * links. The two User links need explicit setup because both point at the same type, and each must
 * be paired with its own collection on User.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Notification : DateAction
    {
        /// <summary>
        /// NotificationId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// Subject
        /// </summary>
        public string? Subject { get; set; }

        /// <summary>
        /// Content
        /// </summary>
        public string? Content { get; set; }



        /// <summary>
        /// Category
        /// </summary>
        public NotificationCategory Category { get; set; }









        /// <summary>
        /// Article
        /// </summary>
        public virtual Article? Article { get; set; }

        /// <summary>
        /// ArticleId
        /// </summary>
        public long? ArticleId { get; set; }

        /// <summary>
        /// Sender and Receiver both target User, so each gets its own foreign key and inverse
        /// collection in OnModelCreating.
        /// </summary>
        public virtual User? Sender { get; set; }

        /// <summary>
        /// UserId
        /// </summary>
        public string SenderId { get; set; }

        public virtual User? Receiver { get; set; }

        /// <summary>
        /// UserId
        /// </summary>
        public string ReceiverId { get; set; }








        /// <summary>
        /// ReadAt
        /// </summary>
        public DateTime? ReadAt { get; set; }







        /// <summary>
        /// The constructor leaves ReadAt null, so a new notification has no read time, and it sets
        /// CreatedAt to UTC now.
        /// </summary>
        public Notification() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Notification>(entity =>
            {
                // ArticleId is nullable, so a notification may concern no article.
                modelBuilder.Entity<Notification>()
                    .HasOne(t => t.Article)
                    .WithMany(t => t.Notifications)
                    .HasForeignKey(t => t.ArticleId);

                // Pairs Sender with User.NotificationsSent. Without this call and the next, EF
                // Core could not tell which User collection belongs to which navigation.
                modelBuilder.Entity<Notification>()
                    .HasOne(t => t.Sender)
                    .WithMany(t => t.NotificationsSent)
                    .HasForeignKey(t => t.SenderId);

                // SenderId and ReceiverId are non-nullable strings, so both users are required.
                modelBuilder.Entity<Notification>()
                    .HasOne(t => t.Receiver)
                    .WithMany(t => t.NotificationsReceived)
                    .HasForeignKey(t => t.ReceiverId);
            });
        }
    }
}
