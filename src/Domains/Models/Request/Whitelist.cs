/*
 * Holds a single user_id field, named the same under Newtonsoft and System.Text.Json
 * serialization.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class WhitelistRequest
    {

        [JsonProperty("user_id")]
        [JsonPropertyName("user_id")]
        public string? User_id { get; set; }
    }
}
