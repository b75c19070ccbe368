/*
 * Exception carrying an optional Content string; neither constructor passes a message to the base
 * Exception.
 */
using System;

namespace IPatient.Exceptions
{
    public class ServiceAuthenticationException : Exception
	{
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            Content = content;
        }
    }


}
