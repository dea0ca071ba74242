/*
 * Defines the Article entity, an owned piece with published fields, separate Draft copies, funding
 * figures, an optional theme and token data. It also holds the collections that comments,
 * followers, contributors, supporters, notifications, annotations, documents and votes point back
 * into. Its OnModelCreating configures only the Owner and Theme links. Each child class configures
 * its own link to Article, so those collections are mapped only when the children's hooks also
 * run.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Article : DateAction
    {
        /// <summary>
        /// ArticleId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// Title
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// CoverImage
        /// </summary>
        public string? CoverImage { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }



        /// <summary>
        /// The Draft fields sit beside Title, CoverImage and Description. Nothing in this class
        /// copies one set into the other.
        /// </summary>
        public string? TitleDraft { get; set; }

        public string? CoverImageDraft { get; set; }

        public string? DescriptionDraft { get; set; }






        /// <summary>
        /// FundingAmount and FundingCollected are floats. Nothing here keeps FundingCollected at or
        /// below FundingAmount.
        /// </summary>
        public float FundingAmount { get; set; }

        public float FundingCollected { get; set; }

        public Status Status { get; set; }

        public virtual User Owner { get; set; }

        public string OwnerId { get; set; }

        public string? ProposalId { get; set; }

        public string? DescriptionProposition { get; set; }

        public string? TokenUri { get; set; }

        public long? TokenId { get; set; }

        public DateTime? StartDate { get; set; }

        public long? ThemeId { get; set; }

        public virtual Theme? Theme { get; set; }

        /// <summary>
        /// Regime is nullable. Status, by contrast, holds the enum's zero value on a new Article.
        /// </summary>
        public Regime? Regime { get; set; }

        public bool IsFundingRequest { get; set; }

        public bool RemindVotingSent { get; set; }

        public ICollection<Comment> Comments { get; set; } = new List<Comment>();

        public ICollection<Follower> Followers { get; set; } = new List<Follower>();

        public ICollection<Contributor> Contributors { get; set; } = new List<Contributor>();

        public ICollection<Supporter> Supporters { get; set; } = new List<Supporter>();

        public ICollection<Notification> Notifications { get; set; } = new List<Notification>();


        public ICollection<Annotation> Annotations { get; set; } = new List<Annotation>();


        /// <summary>
        /// Formats and Resources are plain lists rather than navigations. OtherFormat and
        /// OtherResource hold free text beside them.
        /// </summary>
        public List<Format> Formats { get; set; } = new List<Format>();
        public string? OtherFormat { get; set; }

        public List<string> Resources { get; set; } = new List<string>();
        public string? OtherResource { get; set; }

        public ICollection<Document> ArticleDocuments { get; set; } = new List<Document>();

        public ICollection<Vote> Votes { get; set; } = new List<Vote>();





        /// <summary>
        /// Sets CreatedAt for new instances. Rows loaded by EF Core get their stored value instead.
        /// </summary>
        public Article() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public string? VideoUrl { get; set; }

        public string? AudioUrl { get; set; }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Both relationships are registered inside this builder callback, which runs during
            // this call.
            modelBuilder.Entity<Article>(entity =>
            {
                

                // OwnerId is a non-nullable string, so every article must belong to a User.
                // User.Articles is the inverse.
                modelBuilder.Entity<Article>()
                    .HasOne(t => t.Owner)
                    .WithMany(t => t.Articles)
                    .HasForeignKey(t => t.OwnerId);

                // ThemeId is a nullable long, so the theme is optional and an article can exist
                // with no Theme.
                modelBuilder.Entity<Article>()
                    .HasOne(t => t.Theme)
                    .WithMany(t => t.Articles)
                    .HasForeignKey(t => t.ThemeId);
            });

        }
    }
}
