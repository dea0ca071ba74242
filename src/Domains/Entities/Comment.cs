/*
 * Defines Comment, a user's text on an Article, with attached documents, reports and likes.
 * OnModelCreating links it to Article.Comments, and its User link is not configured here. The
 * Document, Signalement and LikeCommentaire classes configure their own links into this class's
 * collections.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Comment : DateAction
    {
        /// <summary>
        /// CommentId
        /// </summary>
        [Key]
        public long Id { get; set; }


        /// <summary>
        /// Content
        /// </summary>
        public string? Content { get; set; }





        /// <summary>
        /// AuthorId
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






        public ICollection<Document> CommentDocuments { get; set; } = new List<Document>();

        public ICollection<Signalement> Signalements { get; set; } = new List<Signalement>();

        public ICollection<LikeCommentaire> LikeCommentaires { get; set; } = new List<LikeCommentaire>();

        /// <summary>
        /// New comments get CreatedAt in UTC. Loading from the database replaces it with the stored
        /// time.
        /// </summary>
        public Comment() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The link is required because ArticleId is non-nullable, so a comment cannot be saved
            // without an article.
            modelBuilder.Entity<Comment>()
                .HasOne(t => t.Article)
                .WithMany(t => t.Comments)
                .HasForeignKey(t => t.ArticleId);
        }
    }
}
