/*
 * Defines LikeCommentaire, a row holding one user's Like flag on a Comment, linked to
 * Comment.LikeCommentaires by OnModelCreating. It mirrors LikeAnnotationItem field for field, with
 * a comment in place of an annotation item.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class LikeCommentaire : DateAction
    {
        /// <summary>
        /// LikeCommentaireId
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
        /// CommentId
        /// </summary>
        public long? CommentId { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public virtual Comment Comment { get; set; }






        /// <summary>
        /// A new row has Like set to false until a caller sets it.
        /// </summary>
        public bool Like { get; set; }






        public LikeCommentaire() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The link is optional because CommentId is a nullable long.
            modelBuilder.Entity<LikeCommentaire>()
                .HasOne(t => t.Comment)
                .WithMany(t => t.LikeCommentaires)
                .HasForeignKey(t => t.CommentId);
        }
    }
}
