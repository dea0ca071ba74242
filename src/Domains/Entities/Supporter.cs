/*
 * Defines Supporter, a funding contribution of FundAmount to an Article, optionally tied to a User
 * and a StripePaymentId. OnModelCreating links it to Article.Supporters.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Supporter : DateAction
    {
        /// <summary>
        /// SupporterId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// UserId is nullable, so a supporter row can exist without a user.
        /// </summary>
        public string? UserId { get; set; }

        public virtual User User { get; set; }




        /// <summary>
        /// FundAmount is a float. Nothing here adds it into Article.FundingCollected.
        /// </summary>
        public float FundAmount { get; set; }



        public long ArticleId { get; set; }

        public virtual Article Article { get; set; }







        public string? StripePaymentId { get; set; }







        public Supporter() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The link is required because ArticleId is non-nullable.
            modelBuilder.Entity<Supporter>()
                .HasOne(t => t.Article)
                .WithMany(t => t.Supporters)
                .HasForeignKey(t => t.ArticleId);
        }
    }
}
