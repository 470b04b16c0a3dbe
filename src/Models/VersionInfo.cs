/*
 * Models the version JSON as two strings, with the OperationResult fields excluded from JSON.
 */
using Newtonsoft.Json;
using System;

namespace BriveTec.Models
{
    public class VersionInfo : OperationResult
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("copyright")]
        public string Copyright { get; set; }
    }
}
