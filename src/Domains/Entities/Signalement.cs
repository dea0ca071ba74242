/*
 * Defines Signalement, a user's report targeting a Comment or an AnnotationItem. It carries an
 * optional ReportingReason, free-text AutreRaison and a ReportingStatus. It keeps its own
 * CreatedAt and UpdatedAt rather than inheriting DateAction. OnModelCreating links it to the
 * Signalements collections on both targets.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Signalement
    {
        /// <summary>
        /// SignalementId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// RaisonSignalement is nullable, so a report can carry only AutreRaison text, or neither.
        /// </summary>
        public ReportingReason? RaisonSignalement { get; set; }
        
        public string? AutreRaison { get; set; }

        public ReportingStatus Statut { get; set; }






        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// User
        /// </summary>
        public virtual User User { get; set; }





        public long? CommentId { get; set; }

        public virtual Comment? Comment { get; set; }

        public long? AnnotationItemId { get; set; }

        public virtual AnnotationItem? AnnotationItem { get; set; }







        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// UpdatedAt stays null until a caller sets it, because the constructor does not touch it.
        /// </summary>
        public DateTime? UpdatedAt { get; set; }







        public Signalement() : base()
        {
            CreatedAt = DateTime.UtcNow;
            // Every new report starts as PENDING.
            Statut = ReportingStatus.PENDING;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // CommentId and AnnotationItemId are both nullable. Nothing here makes them exclusive,
            // so a row may point at one target, both or neither.
            modelBuilder.Entity<Signalement>()
                .HasOne(t => t.Comment)
                .WithMany(t => t.Signalements)
                .HasForeignKey(t => t.CommentId);


            modelBuilder.Entity<Signalement>()
                .HasOne(t => t.AnnotationItem)
                .WithMany(t => t.Signalements)
                .HasForeignKey(t => t.AnnotationItemId);



        }
    }
}
