/*
 * Deserialization target for an OAuth 2.0 token response. ExpiresIn is read as an integer lifetime
 * in seconds, unlike Token, which keeps expires_in as a string.
 */
using Newtonsoft.Json;

namespace IPatient.Models.Auth
{
    public class AuthTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
