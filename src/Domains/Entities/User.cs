/*
 * Defines User, keyed by a string UserId, with profile fields, contact details, a Role, a Password
 * field, a Step counter and a VoteEnabled flag. Its collections are the inverse sides of links
 * configured in other entity classes. Articles comes from Article.Owner, and Contributors from
 * Contributor. NotificationsSent and NotificationsReceived come from Notification, and
 * BibliographySources from Document.User. OnModelCreating itself only enforces a unique Email.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class User : DateAction
    {
        /// <summary>
        /// UserId
        /// </summary>
        [Key]
        public string UserId { get; set; }



        /// <summary>
        /// Firstname
        /// </summary>
        public string? Firstname { get; set; }

        /// <summary>
        /// Lastname
        /// </summary>
        public string? Lastname { get; set; }

        /// <summary>
        /// Title
        /// </summary>
        public string? Title { get; set; }





        /// <summary>
        /// Biography
        /// </summary>
        public string? Biography { get; set; }

        /// <summary>
        /// Bibliography
        /// </summary>
        public string? Bibliography { get; set; }

        /// <summary>
        /// TrainingSchool
        /// </summary>
        public string? TrainingSchool { get; set; }

        /// <summary>
        /// Organisation
        /// </summary>
        public string? Organisation { get; set; }





        /// <summary>
        /// PhoneNumber
        /// </summary>
        public string? PhoneNumber { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// City
        /// </summary>
        public string? City { get; set; }

        /// <summary>
        /// Country
        /// </summary>
        public string? Country { get; set; }

        /// <summary>
        /// Department
        /// </summary>
        public string? Department { get; set; }





        /// <summary>
        /// Avatar
        /// </summary>
        public string? Avatar { get; set; }

        /// <summary>
        /// Role
        /// </summary>
        public Role Role { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string? Password { get; set; }

        /// <summary>
        /// Step is an int that starts at 0 on a new user.
        /// </summary>
        public int Step { get; set; }

        /// <summary>
        /// VoteEnabled starts as false on a new user.
        /// </summary>
        public bool VoteEnabled { get; set; }







        public ICollection<Article> Articles { get; set; } = new List<Article>();

        public ICollection<Contributor> Contributors { get; set; } = new List<Contributor>();

        public ICollection<Notification> NotificationsSent { get; set; } = new List<Notification>();

        /// <summary>
        /// Two separate collections are needed because Notification has two User links. Each is
        /// paired with its own navigation in Notification.OnModelCreating.
        /// </summary>
        public ICollection<Notification> NotificationsReceived { get; set; } = new List<Notification>();


        /// <summary>
        /// This is filled from Document.UserId. It holds every document carrying this user's id,
        /// whichever other owner the document has.
        /// </summary>
        public ICollection<Document> BibliographySources { get; set; } = new List<Document>();





        /// <summary>
        /// Sets CreatedAt to UTC now. The constructor leaves the UserId key unset.
        /// </summary>
        public User() : base()
        {
            CreatedAt = DateTime.UtcNow;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            // A second user with an existing Email fails when saved. Email is a non-nullable
            // string, so every user needs one.
            modelBuilder.Entity<User>()
                .HasIndex(m => m.Email)
                .IsUnique(true);
        }
    }
}
