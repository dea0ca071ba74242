/*
 * Defines Resource, a labelled row with its own creation time. OnModelCreating makes Label unique.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Resource
    {
        /// <summary>
        /// ResourceId
        /// </summary>
        [Key]
        public long Id { get; set; }




        public string? Label { get; set; }




        /// <summary>
        /// CreatedAt is declared here since Resource has no base class, and it is set to UTC now on
        /// construction.
        /// </summary>
        public DateTime CreatedAt { get; set; }







        public Resource() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // A second row with an existing Label fails at save time. Label is nullable, and null
            // labels are not counted as duplicates by the unique index.
            modelBuilder.Entity<Resource>()
                .HasIndex(r => r.Label)
                .IsUnique(true);
        }
    }
}
