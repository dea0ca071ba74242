/*
 * EF Core context exposing one set per stored entity and leaving most model configuration to a
 * static OnModelCreating method on each entity class. Repositories receive this context through
 * their constructor and query its sets; provider and connection settings come from the
 * DbContextOptions injected by the host. Adding an entity therefore means adding its DbSet here
 * and, if it has a static configuration method, calling it from OnModelCreating.
 */
using Com.Brimedor.Domains.Entities;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Entities
{
    public class BrimedorContext : DbContext
    {
        /// <summary>
        /// Options come from dependency injection and fix the provider and connection used by every
        /// repository sharing this context.
        /// </summary>
        public BrimedorContext(DbContextOptions<BrimedorContext> options) : base(options)
        {
        }

        public DbSet<User> Users { get; set; }
        public DbSet<Article> Articles { get; set; }
        public DbSet<Theme> Themes { get; set; }
        public DbSet<Document> Documents { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<Contributor> Contributors { get; set; }
        public DbSet<Follower> Followers { get; set; }
        public DbSet<Supporter> Supporters { get; set; }
        public DbSet<Notification> Notifications { get; set; }
        public DbSet<Annotation> Annotations { get; set; }
        public DbSet<AnnotationItem> AnnotationItems { get; set; }
        /// <summary>
        /// Theme and ScheduledMail have sets but no configuration call below; ScheduledMail's key
        /// comes from its [Key] attribute.
        /// </summary>
        public DbSet<ScheduledMail> ScheduledMails { get; set; }
        public DbSet<Signalement> Signalements { get; set; }
        public DbSet<LikeCommentaire> LikeCommentaires { get; set; }
        public DbSet<LikeAnnotationItem> LikeAnnotationItems { get; set; }
        public DbSet<Vote> Votes { get; set; }
        public DbSet<Resource> Resources { get; set; }
        public DbSet<PasswordResetToken> PasswordResetTokens { get; set; }

        /// <summary>
        /// EF Core runs this once when building the model; each entity's static method adds its own
        /// keys and relations to the shared builder.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            User.OnModelCreating(modelBuilder);
            Article.OnModelCreating(modelBuilder);
            Document.OnModelCreating(modelBuilder);
            Comment.OnModelCreating(modelBuilder);
            Contributor.OnModelCreating(modelBuilder);
            Follower.OnModelCreating(modelBuilder);
            Supporter.OnModelCreating(modelBuilder);
            Notification.OnModelCreating(modelBuilder);
            Annotation.OnModelCreating(modelBuilder);
            AnnotationItem.OnModelCreating(modelBuilder);
            Signalement.OnModelCreating(modelBuilder);
            LikeCommentaire.OnModelCreating(modelBuilder);
            LikeAnnotationItem.OnModelCreating(modelBuilder);
            Vote.OnModelCreating(modelBuilder);
            Resource.OnModelCreating(modelBuilder);
            PasswordResetToken.OnModelCreating(modelBuilder);
        }
    }
}
