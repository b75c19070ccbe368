/*
 * Wraps one Scan with the integer order and count values that accompany it in
 * OrderResponse.ScanTypes.
 */
using Newtonsoft.Json;

namespace IPatient.Models.Fleet
{
    public class ScanType
    {
        [JsonProperty("scan_type")]
        public Scan Scan { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
