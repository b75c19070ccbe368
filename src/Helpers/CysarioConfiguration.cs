/*
 * Supplies one provider's OAuth settings as a static Instance, built when the type is first
 * initialized. Because six strings are passed to Create, the seven-argument overload is chosen, so
 * AccessTokenUrl is set. Both constructors only forward to the base class, and they must stay
 * public with these signatures because Create locates them by reflection.
 */
namespace IPatient.Helpers
{
    public class CysarioConfiguration : AuthConfiguration
    {
        public static CysarioConfiguration Instance { get; private set; } = Create<CysarioConfiguration>(
            "PatientApp",
            "profile offline_access openid",
            "<Secret>",
            "https://auth.patientportal.example/api/v1/auth/authorize",
            "stsapp://sts.app/oauth2redirect",
            "https://auth.patientportal.example/api/v1/auth/access_token");

        public CysarioConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, isUsingNativeUI)
        {
        }

        public CysarioConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, string accessTokenUrl = "", bool isUsingNativeUI = false) 
            : base(clientId, scope, clientSecret, authorizeUrl, redirectUrl, accessTokenUrl, isUsingNativeUI)
        {
        }
    }
}
