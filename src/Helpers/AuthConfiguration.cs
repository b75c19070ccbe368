/*
 * Holds the OAuth client settings for one provider, and subclasses create their single instances
 * through the static Create<T> methods. Each Create call builds a T by reflection and passes its
 * arguments on unchanged. The six-argument form reaches the constructor that leaves AccessTokenUrl
 * unset, while the seven-argument form reaches the one that chains to it and then sets
 * AccessTokenUrl.
 */
using System;
using System.Security.Cryptography;
using Xamarin.Essentials;

namespace IPatient.Helpers
{
	public class AuthConfiguration
	{
        public string ClientId { get; set; }

        public string Scope { get; set; }

        public string ClientSecret { get; set; }

        /// <summary>
        /// This default is always replaced, because both constructors assign AuthorizeUrl from
        /// their argument.
        /// </summary>
        public string AuthorizeUrl { get; set; } = "https://www.facebook.com/dialog/oauth/";

        public string AccessTokenUrl { get; set; }

        public string RedirectUrl { get; set; }

        public bool IsUsingNativeUI { get; set; }

        public AuthConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, bool isUsingNativeUI = false)
        {
            ClientId = clientId;
            Scope = scope;
            ClientSecret = clientSecret;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
            IsUsingNativeUI = isUsingNativeUI;
        }

        /// <summary>
        /// The first constructor runs before AccessTokenUrl is assigned, so every other field is
        /// set the same way as in the shorter form.
        /// </summary>
        public AuthConfiguration(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, string accessTokenUrl = "", bool isUsingNativeUI = false)
            : this(clientId, scope, clientSecret, authorizeUrl, redirectUrl, isUsingNativeUI)
        {
            AccessTokenUrl = accessTokenUrl;
        }

        public static T Create<T>(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, bool isUsingNativeUI = false)
            where T : AuthConfiguration
        {
            // Activator matches constructors by argument count and runtime types, so T must
            // declare a public constructor taking five strings and a bool, or the call throws.
            return (T)Activator.CreateInstance(typeof(T), clientId, scope, clientSecret, authorizeUrl, redirectUrl, isUsingNativeUI);
        }

        public static T Create<T>(string clientId, string scope, string clientSecret, string authorizeUrl, string redirectUrl, string accessTokenUrl, bool isUsingNativeUI = false)
            where T : AuthConfiguration
        {
            // Here T needs a public constructor taking six strings and a bool.
            return (T)Activator.CreateInstance(typeof(T), clientId, scope, clientSecret, authorizeUrl, redirectUrl, accessTokenUrl, isUsingNativeUI);
        }
    }
}
