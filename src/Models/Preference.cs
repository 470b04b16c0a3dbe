/*
 * Models the preferences JSON: a numeric log level and three URL-related strings, with the
 * OperationResult fields kept out of JSON.
 */
using Newtonsoft.Json;

namespace BriveTec.Models
{
    public class Preference : OperationResult
    {
        [JsonProperty("logLevel")]
        public int LogLevel { get; set; }

        [JsonProperty("loginBaseUrl")]
        public string LoginBaseUrl { get; set; }
        /// <summary>
        /// A single string, not a JSON array.
        /// </summary>
        [JsonProperty("loginUrlList")]
        public string LoginUrlList { get; set; }
        [JsonProperty("logoutUrl")]
        public string LogoutUrl { get; set; }

    }
}
