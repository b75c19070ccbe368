/*
 * Minimal customer record deserialized inside OrderResponse. Only the id, first and last name and
 * phone are mapped.
 */
using Newtonsoft.Json;

namespace IPatient.Models.Fleet
{
    public class Customer
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }
    }
}
