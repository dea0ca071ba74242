/*
 * Defines the Annotation entity, a per-article record that carries a database Id, its own string
 * AnnotationId, a text, the creating user and a list of AnnotationItem children. The static
 * OnModelCreating adds its indexes and its Article link to a ModelBuilder. The child side of the
 * item link is set up in AnnotationItem.OnModelCreating.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Annotation : DateAction
    {
        /// <summary>
        /// AnnotationId
        /// </summary>
        [Key]
        public long Id { get; set; }



        /// <summary>
        /// annotationId
        /// </summary>
        public string? AnnotationId { get; set; }

        /// <summary>
        /// annotationText
        /// </summary>
        public string? AnnotationText { get; set; }

        /// <summary>
        /// Article Identifier
        /// </summary>
        public long ArticleId { get; set; }

        /// <summary>
        /// Article
        /// </summary>
        public virtual Article? Article { get; set; }








        /// <summary>
        /// CreatedBy holds a User key string, and the ForeignKey attribute on Creator below binds
        /// the two. User has no matching collection, so this link is one-sided.
        /// </summary>
        public string? CreatedBy { get; set; }

        [ForeignKey(nameof(CreatedBy))]
        public virtual User? Creator { get; set; }






        public ICollection<AnnotationItem> AnnotationItems { get; set; } = new List<AnnotationItem>();

        /// <summary>
        /// New instances get the current UTC time. When EF Core loads a row, it sets CreatedAt
        /// again from the stored value.
        /// </summary>
        public Annotation() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }


        public static void OnModelCreating(ModelBuilder modelBuilder)
        {

            modelBuilder.Entity<Annotation>()
                .HasIndex(m => m.AnnotationId);
            // A hash index only serves equality lookups, so it speeds exact AnnotationText matches
            // but not prefix or range searches.
            modelBuilder.Entity<Annotation>()
                .HasIndex(m => m.AnnotationText)
                .HasMethod("hash");
            // The pair is unique, so the same AnnotationId may recur under different articles but
            // not twice under one article. A duplicate fails when changes are saved.
            modelBuilder.Entity<Annotation>()
                .HasIndex(m => new { m.AnnotationId, m.ArticleId })
                .IsUnique(true);
            // ArticleId is a non-nullable long, so the link to Article is required. This is the
            // inverse of Article.Annotations.
            modelBuilder.Entity<Annotation>()
                .HasOne(t => t.Article)
                .WithMany(t => t.Annotations)
                .HasForeignKey(t =>  t.ArticleId);

        }
    }
}
