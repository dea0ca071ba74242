/*
 * Records one user's vote for or against an article, with an optional comment. It also configures
 * its link to the article for Entity Framework Core.
 */
using System.ComponentModel.DataAnnotations;
using Com.Brimedor.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Com.Brimedor.Domains.Entities;

public class Vote : DateAction
{
    [Key]
    public long Id { get; set; }
    public bool IsAproved { get; set; } // true = pour, false = contre
    public long ArticleId { get; set; }
    public virtual Article Article { get; set; }
    public string UserId { get; set; }
    public virtual User User { get; set; }
    public string? Comment { get; set; }

    public Vote()
    {
        // Sets the creation time in UTC as soon as the object is built.
        CreatedAt = DateTime.UtcNow;
    }
    
    /// <summary>
    /// EF core model
    /// </summary>
    /// <param name="modelBuilder"></param>
    public static void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Makes ArticleId the foreign key, so each vote belongs to one article and appears in that
        // article's Votes collection.
        modelBuilder.Entity<Vote>()
            .HasOne(t => t.Article)
            .WithMany(t => t.Votes)
            .HasForeignKey(t => t.ArticleId);
    }
}

//Article 1 → N Vote (1-to-Many)
