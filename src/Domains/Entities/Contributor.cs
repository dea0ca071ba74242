/*
 * Defines Contributor, a person attached to an Article by user and by email, with a status, an
 * optional resource text, links and documents. New rows start as PENDING. OnModelCreating keeps
 * one row per email per article and links the row to both User.Contributors and
 * Article.Contributors.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Contributor : DateAction
    {
        /// <summary>
        /// ContributorId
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
        public User User { get; set; }

        /// <summary>
        /// ArticleId
        /// </summary>
        public long ArticleId { get; set; }

        /// <summary>
        /// Article
        /// </summary>
        public Article Article { get; set; }





        public Status Status { get; set; }

        public string? Resource { get; set; }

        public string? Fullname { get; set; }

        /// <summary>
        /// Email is stored on this row, apart from the linked User's own email. It is the value the
        /// unique index below checks.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Links is nullable but starts as an empty list.
        /// </summary>
        public IList<string>? Links { get; set; } = new List<string>();







        public ICollection<Document> ContributorDocuments { get; set; } = new List<Document>();

        /// <summary>
        /// Status starts at PENDING for every new instance. A loaded row takes its stored status
        /// instead.
        /// </summary>
        public Contributor() : base()
        {
            CreatedAt = DateTime.UtcNow;
            Status = Status.PENDING;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Adding the same Email twice to one article fails at save, while the same Email on
            // different articles is allowed. The database compares the stored strings.
            modelBuilder.Entity<Contributor>()
                .HasIndex(m => new {m.Email, m.ArticleId})
                .IsUnique(true);

            // UserId is a non-nullable string, so each contributor row must reference a User.
            modelBuilder.Entity<Contributor>()
                .HasOne(t => t.User)
                .WithMany(t => t.Contributors)
                .HasForeignKey(t => t.UserId);

            modelBuilder.Entity<Contributor>()
                .HasOne(t => t.Article)
                .WithMany(t => t.Contributors)
                .HasForeignKey(t => t.ArticleId);
        }
    }
}
