/*
 * Defines Follower, a user-to-article pair with its own creation time. It does not inherit
 * DateAction and declares CreatedAt itself. OnModelCreating makes each pair unique and links the
 * row to Article.Followers.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Follower
    {
        /// <summary>
        /// FollowerId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// User
        /// </summary>
        public virtual User User { get; set; }





        /// <summary>
        /// ArticleId
        /// </summary>
        public long ArticleId { get; set; }

        /// <summary>
        /// Article
        /// </summary>
        public virtual Article Article { get; set; }





        /// <summary>
        /// CreatedAt is declared here because Follower has no base class.
        /// </summary>
        public DateTime CreatedAt { get; set; }







        public Follower() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // A user follows a given article at most once. Inserting the same UserId and ArticleId
            // again fails when changes are saved.
            modelBuilder.Entity<Follower>()
                .HasIndex(f => new { f.UserId, f.ArticleId })
                .IsUnique(true);

            // The link is required because ArticleId is non-nullable.
            modelBuilder.Entity<Follower>()
                .HasOne(t => t.Article)
                .WithMany(t => t.Followers)
                .HasForeignKey(t => t.ArticleId);
        }
    }
}
