/*
 * Declares Authenticator, which holds no state and has only a parameterless constructor.
 */
using IPatient.Exceptions;
using System.Net.Http;
using Xamarin.Essentials;

namespace IPatient.Helpers
{
    public class Authenticator
	{
        public Authenticator()
        {
        }

    }
}
