/*
 * Holds the fields of an OAuth 2.0 client-credentials token request under the snake_case JSON
 * names. GrantType is preset, so callers fill in only the other three.
 */
using Newtonsoft.Json;

namespace IPatient.Models.Arguments
{
    public class AuthTokenArgument
    {
        [JsonProperty("client_id")]
        public string ClientID { get; set; }

        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }

        [JsonProperty("audience")]
        public string Audience { get; set; }

        [JsonProperty("grant_type")]
        public string GrantType { get; set; } = "client_credentials";
    }
}
