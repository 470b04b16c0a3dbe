/*
 * Models overlay routes read from JSON, with a collection wrapper that carries the OperationResult
 * fields and a display-only Data string that is not serialized.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace BriveTec.Models
{
    public class OverlayRouteCollection : OperationResult
    {
        public ObservableCollection<OverlayRoute> OverlayRoutes { get; set; }
        public OverlayRouteCollection()
        {
            OverlayRoutes = new ObservableCollection<OverlayRoute>();
        }
        public int Count
        {
            get { return OverlayRoutes.Count; }
        }
    }
    public class OverlayRoute
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("cidr")]
        public string Cidr { get; set; }

        [JsonProperty("remoteTunnelEndPoint")]
        public string RemoteTunnelEndPoint { get; set; }

        /// <summary>
        /// Only the JSON key must match the incoming data; here it is all lower case, unlike the
        /// camelCase keys around it.
        /// </summary>
        [JsonProperty("tunnelid")]
        public string TunnelId { get; set; }

        [JsonProperty("tunnelDescription")]
        public string TunnelDescription { get; set; }

        [JsonIgnore]
        public string Data
        {
            get
            {
                return Cidr + " via " + RemoteTunnelEndPoint;
            }
        }
    }
}
