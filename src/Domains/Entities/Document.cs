/*
 * Defines Document, a named file or source with an optional Path, SourceUrl and Type. A document
 * can hang off an Article, a Comment, a Contributor, an AnnotationItem or a User. OnModelCreating
 * maps each of those five links to the matching collection on the owning class, so the owners'
 * collections are filled from these foreign keys. All five keys are nullable, so each link is
 * optional and nothing here limits a document to a single owner.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Document : DateAction
    {
        /// <summary>
        /// DocumentId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Path
        /// </summary>
        public string? Path { get; set; }

        /// <summary>
        /// SourceUrl
        /// </summary>
        public string? SourceUrl { get; set; }





        /// <summary>
        /// ArticleId
        /// </summary>
        public long? ArticleId { get; set; }

        /// <summary>
        /// Article
        /// </summary>
        public virtual Article? Article { get; set; }





        /// <summary>
        /// CommentId
        /// </summary>
        public long? CommentId { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public virtual Comment? Comment { get; set; }





        /// <summary>
        /// ContributorId
        /// </summary>
        public long? ContributorId { get; set; }

        /// <summary>
        /// Contributor
        /// </summary>
        public virtual Contributor? Contributor { get; set; }




        /// <summary>
        /// AnnotationItemId
        /// </summary>
        public long? AnnotationItemId { get; set; }

        /// <summary>
        /// AnnotationItem
        /// </summary>
        public virtual AnnotationItem? AnnotationItem { get; set; }




        /// <summary>
        /// UserId
        /// </summary>
        public string? UserId { get; set; }

        /// <summary>
        /// User
        /// </summary>
        public virtual User User { get; set; } 







        /// <summary>
        /// Type is nullable, so a document can be saved without a DocumentType.
        /// </summary>
        public DocumentType? Type { get; set; }




        /// <summary>
        /// CreatedAt is stamped in UTC for new instances and overwritten from the row on load.
        /// </summary>
        public Document() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // All five relationships are registered inside this builder callback.
            modelBuilder.Entity<Document>(entity =>
            {
                // This is the inverse of Article.ArticleDocuments, and it is optional because
                // ArticleId is nullable.
                modelBuilder.Entity<Document>()
                    .HasOne(us => us.Article)
                    .WithMany(u => u.ArticleDocuments)
                    .HasForeignKey(us => us.ArticleId);


                // This is the inverse of Comment.CommentDocuments, and it is optional because
                // CommentId is nullable.
                modelBuilder.Entity<Document>()
                    .HasOne(us => us.Comment)
                    .WithMany(u => u.CommentDocuments)
                    .HasForeignKey(us => us.CommentId);

                // This is the inverse of Contributor.ContributorDocuments, and it is optional
                // because ContributorId is nullable.
                modelBuilder.Entity<Document>()
                    .HasOne(us => us.Contributor)
                    .WithMany(u => u.ContributorDocuments)
                    .HasForeignKey(us => us.ContributorId);


                // This is the inverse of AnnotationItem.AnnotationItemDocuments, and it is
                // optional because AnnotationItemId is nullable.
                modelBuilder.Entity<Document>()
                    .HasOne(us => us.AnnotationItem)
                    .WithMany(u => u.AnnotationItemDocuments)
                    .HasForeignKey(us => us.AnnotationItemId);


                // The user link feeds User.BibliographySources. Every document with a UserId shows
                // up there, whatever other owner it also has.
                modelBuilder.Entity<Document>()
                   .HasOne(us => us.User)
                   .WithMany(u => u.BibliographySources)
                   .HasForeignKey(us => us.UserId);

            });
        }
    }
}
