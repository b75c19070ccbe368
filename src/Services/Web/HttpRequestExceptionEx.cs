/*
 * Extends HttpRequestException with an HTTP status code so catch handlers can branch on it.
 */
using System.Net;
using System.Net.Http;

namespace IPatient.Services.Web
{
	public class HttpRequestExceptionEx : HttpRequestException
	{
		public HttpStatusCode HttpCode { get; }

		public HttpRequestExceptionEx( HttpStatusCode code ) : this( code, null, null )
		{
		}

		public HttpRequestExceptionEx( HttpStatusCode code, string message ) : this( code, message, null )
		{
		}

		/// <summary>
		/// Both shorter constructors chain here, passing null for whatever they omit.
		/// </summary>
		public HttpRequestExceptionEx( HttpStatusCode code, string message, System.Exception inner )
			: base( message, inner )
		{
			HttpCode = code;
		}
	}
}
