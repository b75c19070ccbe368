using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IPatient.Exceptions;
using Newtonsoft.Json;

namespace IPatient.Services.Web
{
    /// <summary>
    /// Sends a JSON request to the backend and reads the JSON reply.
    /// </summary>
    public interface IRequestProvider
    {
        Task<TResult> GetAsync<TResult>(string uri);
        Task<TResult> PostAsync<TRequest, TResult>(string uri, TRequest data);
    }

    /// <summary>
    /// One HttpClient shared by all requests; bodies go out and come back with Newtonsoft's
    /// defaults. A 401 or 403 reply throws ServiceAuthenticationException, any other non-2xx reply
    /// HttpRequestExceptionEx, both carrying the reply's body.
    /// </summary>
    public class RequestProvider : IRequestProvider
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public async Task<TResult> GetAsync<TResult>(string uri)
        {
            using (var response = await Client.GetAsync(uri).ConfigureAwait(false))
            {
                return await ReadAsync<TResult>(response).ConfigureAwait(false);
            }
        }

        public async Task<TResult> PostAsync<TRequest, TResult>(string uri, TRequest data)
        {
            using (var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"))
            using (var response = await Client.PostAsync(uri, content).ConfigureAwait(false))
            {
                return await ReadAsync<TResult>(response).ConfigureAwait(false);
            }
        }

        private static async Task<TResult> ReadAsync<TResult>(HttpResponseMessage response)
        {
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new ServiceAuthenticationException(body);
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestExceptionEx(response.StatusCode, body);
            }
            return JsonConvert.DeserializeObject<TResult>(body);
        }
    }
}
