/*
 * Body for setting a new password with a token. Validation rejects the request if either field is
 * null or empty.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class SetPasswordRequest
    {
        [Required]
        [JsonProperty("token")]
        public string? Token { get; set; }

        [Required]
        [JsonProperty("password")]
        public string? Password { get; set; }

    }
}
