/*
 * Defines LikeAnnotationItem, a row recording one user's Like flag on an AnnotationItem.
 * OnModelCreating links it to AnnotationItem.LikeAnnotationItems. The flag is a bool, so each row
 * stores one of two states.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class LikeAnnotationItem : DateAction
    {
        /// <summary>
        /// LikeAnnotationItemId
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
        /// AnnotationItemId
        /// </summary>
        public long? AnnotationItemId { get; set; }

        /// <summary>
        /// AnnotationItem
        /// </summary>
        public virtual AnnotationItem AnnotationItem { get; set; }






        /// <summary>
        /// Like is false on a new instance until a caller sets it.
        /// </summary>
        public bool Like { get; set; }






        public LikeAnnotationItem() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // AnnotationItemId is nullable, so EF Core treats this link as optional even though
            // the navigation type is not marked nullable.
            modelBuilder.Entity<LikeAnnotationItem>()
                .HasOne(t => t.AnnotationItem)
                .WithMany(t => t.LikeAnnotationItems)
                .HasForeignKey(t => t.AnnotationItemId);
        }
    }
}
