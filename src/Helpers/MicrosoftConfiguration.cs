/*
 * Supplies one provider's OAuth settings as a static Instance, created by AuthConfiguration.Create
 * on first use of the type. Passing six strings selects the overload that also sets
 * AccessTokenUrl. The two constructors only forward to the base class and must remain public with
 * these signatures, because Create locates them by reflection.
 */
namespace IPatient.Helpers
{
    public class MicrosoftConfiguration : AuthConfiguration
    {
        public static MicrosoftConfiguration Instance { get; private set; } = Create<MicrosoftConfiguration>(
            "PatientApp",
            "wl.offline_access wl.signin wl.basic wl.emails",
            "<Secret>",
            "https://login.live.com/oauth20_authorize.srf",
            "<your redirect url>",
            "https://login.live.com/oauth20_token.srf");

        public MicrosoftConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, bool isUsingNativeUI = false) : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, isUsingNativeUI)
        {
        }

        public MicrosoftConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, string accessTokenUrl = "", bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, accessTokenUrl, isUsingNativeUI)
        {
        }
    }
}
