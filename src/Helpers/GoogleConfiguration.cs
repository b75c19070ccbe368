/*
 * Supplies one provider's OAuth settings as a static Instance, created by AuthConfiguration.Create
 * on first use of the type. Passing six strings selects the overload that also sets
 * AccessTokenUrl. The constructors only forward to the base class and must stay public, since
 * Create finds them by reflection.
 */
namespace IPatient.Helpers
{
    public class GoogleConfiguration : AuthConfiguration
    {
        public static GoogleConfiguration Instance { get; private set; } = Create<GoogleConfiguration>(
            "PatientApp",
            "email",
            "<Secret>",
            "https://accounts.google.com/o/oauth2/auth",
            "<your redirect url>",
            "https://www.googleapis.com/oauth2/v4/token");

        public GoogleConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, isUsingNativeUI)
        {
        }

        public GoogleConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, string accessTokenUrl = "", bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, accessTokenUrl, isUsingNativeUI)
        {
        }
    }
}
