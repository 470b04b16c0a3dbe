/*
 * Models the status JSON as flat properties mapped by explicit key names. They cover device
 * identity, addresses, location, login and heartbeat state, and session expiry. Latitude and
 * longitude are held as strings, not numbers.
 */
using Newtonsoft.Json;

namespace BriveTec.Models
{
    public class Status : OperationResult
    {
        [JsonProperty("serialNum")]
        public string SerialNum { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("publicIp")]
        public string PublicIp { get; set; }

        [JsonProperty("utunIp")]
        public string UtunIp { get; set; }

        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("nodeId")]
        public string NodeId { get; set; }

        [JsonProperty("clusterName")]
        public string ClusterName { get; set; }

        [JsonProperty("tlsIp")]
        public string TlsIp { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("loginUserName")]
        public string LoginUserName { get; set; }

        [JsonProperty("loginEventTime")]
        public string LoginEventTime { get; set; }

        [JsonProperty("logoutEventTime")]
        public string LogoutEventTime { get; set; }

        [JsonProperty("loginState")]
        public string LoginState { get; set; }

        [JsonProperty("heartbeatState")]
        public string HeartbeatState { get; set; }

        /// <summary>
        /// The key is all lower case, unlike its neighbours; the explicit name makes the C# casing
        /// irrelevant.
        /// </summary>
        [JsonProperty("heartbeatok")]
        public bool Heartbeatok { get; set; }

        /// <summary>
        /// Held as a 64-bit integer, so epoch values beyond int range, such as millisecond counts,
        /// fit.
        /// </summary>
        [JsonProperty("sesExpEpoc")]
        public long SesExpEpoc { get; set; }
    }
}
