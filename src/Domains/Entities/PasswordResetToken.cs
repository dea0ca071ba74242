/*
 * Defines PasswordResetToken, a stored token string for a user id with a used flag and an expiry
 * time. It has no base class, no navigation and an empty OnModelCreating. It is therefore mapped
 * by conventions alone, and nothing here links UserId to User.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class PasswordResetToken
    {
        /// <summary>
        /// ResetPasswordTokenId
        /// </summary>
        [Key]
        public long Id { get; set; }




        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get; set; }




        /// <summary>
        /// Token
        /// </summary>
        public string Token { get; set; }

        public bool IsUsed { get; set; }

        /// <summary>
        /// ExpirationDateTime holds DateTime.MinValue until a caller sets it.
        /// </summary>
        public DateTime ExpirationDateTime { get; set; }







        public PasswordResetToken() : base()
        {
            // This is set explicitly to false, the same value as a bool's default.
            IsUsed = false;
        }

        public static void OnModelCreating(ModelBuilder modelBuilder)
        {
            
        }
    }
}
