/*
 * Defines AnnotationItem, one entry under an Annotation, written by a User, with text content, a
 * Status, and its own likes, attached documents and reports. Its OnModelCreating ties it to the
 * parent Annotation. The Like, Document and Signalement sides of its collections are configured in
 * those classes.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class AnnotationItem : DateAction
    {
        /// <summary>
        /// AnnotationItemId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// AnnotationId
        /// </summary>
        public long AnnotationId { get; set; }

        /// <summary>
        /// Annotation
        /// </summary>
        public virtual Annotation Annotation { get; set; }

        /// <summary>
        /// AuthorId
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// User
        /// </summary>
        public virtual User User { get; set; }

        public string? Content { get; set; }
        public Status Status { get; set; }







        public ICollection<LikeAnnotationItem> LikeAnnotationItems { get; set; } = new List<LikeAnnotationItem>();

        public ICollection<Document> AnnotationItemDocuments { get; set; } = new List<Document>();

        public ICollection<Signalement> Signalements { get; set; } = new List<Signalement>();

        /// <summary>
        /// Stamps CreatedAt with UTC now and leaves Status at the enum's default value.
        /// </summary>
        public AnnotationItem() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }


        public static void OnModelCreating(ModelBuilder modelBuilder)
        {


            // The relationship is required because AnnotationId is a non-nullable long. This is
            // the inverse of Annotation.AnnotationItems.
            modelBuilder.Entity<AnnotationItem>()
                .HasOne(t => t.Annotation)
                .WithMany(t => t.AnnotationItems)
                .HasForeignKey(t => t.AnnotationId);

        }
    }
}
