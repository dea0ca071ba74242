/*
 * Defines the JSON shapes for an OTP exchange. A request carries seed and user_id, and a response
 * carries otp. A checking body repeats seed and user_id and adds otp, and a checking response
 * returns hashed_user_id and public_key. Each property has both a Newtonsoft JsonProperty and a
 * System.Text.Json JsonPropertyName, so the snake_case names hold under either serializer.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class MpcOtpRequest
    {
        [JsonProperty("seed")]
        [JsonPropertyName("seed")]
        public long Seed { get; set; }

        [JsonProperty("user_id")]
        [JsonPropertyName("user_id")]
        public string? User_id { get; set; }
    }

    public class MpcOtpResponse
    {
        [JsonProperty("otp")]
        [JsonPropertyName("otp")]
        public string? Otp { get; set; }
    }

    public class MpcOtpCheckingResponse
    {
        [JsonProperty("hashed_user_id")]
        [JsonPropertyName("hashed_user_id")]
        public string? HashedUserId { get; set; }

        [JsonProperty("public_key")]
        [JsonPropertyName("public_key")]
        public string? PublicKey { get; set; }
    }

    public class MpcOtpChecking
    {

        /// <summary>
        /// Seed is a long, the same type as MpcOtpRequest.Seed.
        /// </summary>
        [JsonProperty("seed")]
        [JsonPropertyName("seed")]
        public long Seed { get; set; }

        [JsonProperty("user_id")]
        [JsonPropertyName("user_id")]
        public string? User_id { get; set; }

        [JsonProperty("otp")]
        [JsonPropertyName("otp")]
        public string? Otp { get; set; }
    }
}
