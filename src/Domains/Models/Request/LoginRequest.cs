/*
 * Login body with email and password. Required makes model validation reject a missing, null or
 * empty value for either field.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class LoginRequest
    {
        [Required]
        [JsonProperty("email")]
        public string? Email { get; set; }

        [Required]
        [JsonProperty("password")]
        public string? Password { get; set; }
    }
}
