using Newtonsoft.Json;

namespace IPatient.Models.Maps
{
    /// <summary>
    /// A collection address the fleet service keeps for a mobile number. Id goes to the order's
    /// customer_address_id.
    /// </summary>
    public class PatientFleetAddress
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }
    }
}
