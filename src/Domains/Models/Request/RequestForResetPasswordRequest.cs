/*
 * Body for requesting a password reset. Required rejects a null or empty email.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class RequestForResetPasswordRequest
    {
        [Required]
        [JsonProperty("email")]
        public string? Email { get; set; }
    }
}
