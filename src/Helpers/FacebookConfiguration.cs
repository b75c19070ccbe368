/*
 * Supplies one provider's OAuth settings as a static Instance, created by AuthConfiguration.Create
 * when the type is first used. Both constructors only forward to the base class and must stay
 * public, because Create finds them by reflection.
 */
namespace IPatient.Helpers
{
    public class FacebookConfiguration : AuthConfiguration
    {
        /// <summary>
        /// Only five strings are passed, so the overload without an access-token URL runs and
        /// AccessTokenUrl stays null.
        /// </summary>
        public static FacebookConfiguration Instance { get; private set; } = Create<FacebookConfiguration>(
            "PatientApp",
            "profile offline_access openid",
            "<Secret>",
            "https://www.facebook.com/dialog/oauth/",
            "<your redirect url>");

        public FacebookConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, isUsingNativeUI)
        {
        }

        public FacebookConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, string accessTokenUrl = "", bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, accessTokenUrl, isUsingNativeUI)
        {
        }
    }
}
