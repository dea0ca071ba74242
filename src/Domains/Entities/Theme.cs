/*
 * Defines Theme, a named grouping of articles. It has no model hook of its own. Its Articles set
 * is the inverse configured in Article.OnModelCreating through the nullable ThemeId.
 */
using Com.Brimedor.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Entities
{
    public class Theme
    {
        /// <summary>
        /// ThemeId
        /// </summary>
        [Key]
        public long Id { get; set; }




        public string Name { get; set; }







        public ICollection<Article> Articles { get; set; } = new HashSet<Article>();






        public Theme() : base()
        {
        }
    }
}
