/*
 * Sends HTTP requests and always hands back a string: the response body, a success placeholder, or
 * text that starts with "Error: ". The three public entry points add an X-API-Key header when
 * apiUser is non-empty. They then call one of two internal senders and turn any thrown exception
 * into an "Error: " string through Helper.GetExceptionDetails. Each internal sender creates its
 * own HttpClient with a 30-second timeout and a JSON Accept header, and disposes it after the
 * call. A non-success status becomes "Error: " plus the status and response summary, so callers
 * check for that prefix instead of catching exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BriveTec.Api
{
    public class HttpClientWrapper
    {
        /// <summary>
        /// Sends a JSON string that is already serialized; only a POST attaches it as the body, and
        /// other methods send no content.
        /// </summary>
        public static async Task<string> ExecuteRequest(string apiUrl, string apiUser, string json, HttpMethod method)
        {
            string responseText = "";
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(apiUser))
                headers.Add("X-API-Key", apiUser);
            try
            {
                responseText = await ExecuteRequestInternal(method, apiUrl, json, headers);
            }
            catch (Exception ex)
            {
                // A malformed URL, a refused connection or a timeout all end up here as text, so
                // this method does not throw.
                responseText = "Error: " + Helper.GetExceptionDetails(ex);
            }
            return responseText;
        }
        /// <summary>
        /// Serializes obj as JSON for POST and PUT and sends GET and DELETE without a body; the
        /// exception for any other method becomes an "Error: " string.
        /// </summary>
        public static async Task<string> ExecuteRequest<T>(string apiUrl, string apiUser, T obj, HttpMethod method) where T : class
        {
            string responseText = "";
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(apiUser))
                headers.Add("X-API-Key", apiUser);
            try
            {
                responseText = await ExecuteRequestInternal<T>(method, apiUrl, obj, headers);
            }
            catch (Exception ex)
            {
                responseText = "Error: " + Helper.GetExceptionDetails(ex);
            }
            return responseText;
        }
        /// <summary>
        /// Reuses the generic sender with T as string and an empty body, which a GET ignores.
        /// </summary>
        public static async Task<string> ExecuteGetRequest(string apiUrl, string apiUser)
        {
            string responseText = "";
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(apiUser))
                headers.Add("X-API-Key", apiUser);
            try
            {
                responseText = await ExecuteRequestInternal<string>(HttpMethod.Get, apiUrl, "", headers);
            }
            catch (Exception ex)
            {
                responseText = "Error: " + Helper.GetExceptionDetails(ex);
            }
            return responseText;
        }
        /// <summary>
        /// Headers go on the request message itself here, not on the client's defaults.
        /// </summary>
        static async Task<string> ExecuteRequestInternal(HttpMethod method, string url, string jsonContent, Dictionary<string, string> headers)
        {
            string responseText = "";

            HttpRequestMessage httpRequestMessage = new HttpRequestMessage();
            httpRequestMessage.Method = method;
            // new Uri throws on a relative or malformed url; the public caller catches it.
            httpRequestMessage.RequestUri = new Uri(url);

            using (HttpClient _Client = new HttpClient())
            {
                _Client.Timeout = TimeSpan.FromSeconds(30);
                _Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                foreach (KeyValuePair<string, string> head in headers)
                {
                    httpRequestMessage.Headers.Add(head.Key, head.Value);
                }
                // Only POST gets a body in this overload; a PUT reaches the server with no
                // content.
                switch (method.Method)
                {
                    case "POST":
                        HttpContent httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                        httpRequestMessage.Content = httpContent;
                        break;
                }

                var response = await _Client.SendAsync(httpRequestMessage);
                // The body is read before the status check and replaced on failure, so a server's
                // error body never reaches the caller.
                responseText = await response.Content.ReadAsStringAsync();

                // On failure the text is e.g. "Error: NotFound StatusCode: 404, ReasonPhrase:
                // ..."; a successful empty body, such as a 204, becomes {"status":"success"}, so
                // success never yields an empty string.
                if (!response.IsSuccessStatusCode)
                {
                    responseText = "Error: " + response.StatusCode + " " + response.ToString();
                }
                else if (String.IsNullOrEmpty(responseText))
                    responseText = "{\"status\":\"success\"}";
            }

            return responseText;
        }

        /// <summary>
        /// PostAsJsonAsync and PutAsJsonAsync serialize obj as JSON; GET and DELETE ignore obj.
        /// </summary>
        static async Task<string> ExecuteRequestInternal<T>(HttpMethod method, string url, T obj, Dictionary<string, string> headers) where T : class
        {
            string responseText = "";

            // Placeholder that every supported branch replaces; an unsupported method throws
            // before it is read.
            var response = new HttpResponseMessage();
            
            using (HttpClient _Client = new HttpClient())
            {
                _Client.Timeout = TimeSpan.FromSeconds(30);
                _Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                foreach (KeyValuePair<string, string> head in headers)
                {
                    // The *Async helpers build the request themselves, so headers must go on the
                    // client's defaults here.
                    _Client.DefaultRequestHeaders.Add(head.Key, head.Value);
                }
                // Methods compare by value; any method other than these four throws, and the
                // public caller reports that as an "Error: " string.
                if (method == HttpMethod.Post)
                    response = await _Client.PostAsJsonAsync(url, obj);
                else if (method == HttpMethod.Put)
                    response = await _Client.PutAsJsonAsync(url, obj);
                else if (method == HttpMethod.Get)
                    response = await _Client.GetAsync(url);
                else if (method == HttpMethod.Delete)
                    response = await _Client.DeleteAsync(url);
                else
                    throw new Exception("Http method not supported");

                responseText = await response.Content.ReadAsStringAsync();
                // Same status handling as the other sender: error text on failure, a success
                // placeholder for an empty body.
                if (!response.IsSuccessStatusCode)
                {
                    responseText = "Error: " + response.StatusCode + " " + response.ToString();
                }
                else if (String.IsNullOrEmpty(responseText))
                    responseText = "{\"status\":\"success\"}";
            }
            return responseText;
        }
    }
}
