/*
 * Models tunnel statistics read from JSON in Tunnel, with TunnelCollection wrapping an
 * ObservableCollection that raises change notifications for binding. Byte and packet counters are
 * longs, and two of them also have string views. Tunnel1 is a separate plain type with no JSON
 * mapping.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace BriveTec.Models
{
    public class TunnelCollection : OperationResult
    {
        public ObservableCollection<Tunnel> Tunnels { get; set; }
        public TunnelCollection()
        {
            Tunnels = new ObservableCollection<Tunnel>();
        }
        public int Count
        {
            get { return Tunnels.Count; }
        }
    }
    /// <summary>
    /// Has no JSON attributes, so its keys would match the property names.
    /// </summary>
    public class Tunnel1
    {
        public int Status { get; set; }
        public string IP { get; set; }
        public string Description { get; set; }
        public string Packets { get; set; }
        public string Data { get; set; }
    }
    public class Tunnel
    {
        [JsonProperty("tunneldst")]
        public string TunnelDestination { get; set; }

        [JsonProperty("tunnelname")]
        public string TunnelName { get; set; }

        [JsonProperty("tunnelstate")]
        public string TunnelState { get; set; }

        /// <summary>
        /// The "transmited" spelling is part of the JSON key mapping; only the key must match the
        /// data, not the C# name.
        /// </summary>
        [JsonProperty("transmitedbytes")]
        public long TransmitedBytes { get; set; }

        /// <summary>
        /// Has no setter and no JsonIgnore, so Newtonsoft writes it when serializing and skips it
        /// when reading.
        /// </summary>
        public string TransmitedBytesRaw
        {
            get { return TransmitedBytes.ToString(); }
        }

        [JsonProperty("transmitedpackets")]
        public long TransmitedPackets { get; set; }

        public string TransmitedPacketsRaw
        {
            get { return TransmitedPackets.ToString(); }
        }

        [JsonProperty("receivedbytes")]
        public long ReceivedBytes { get; set; }

        [JsonProperty("receivedpackets")]
        public long ReceivedPackets { get; set; }
    }
}
