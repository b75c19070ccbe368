/*
 * Patient record read inside OrderResponse.Patient. Loosely typed fields use object, so any JSON
 * shape, including null, deserializes.
 */
using System;
using Newtonsoft.Json;

namespace IPatient.Models.Fleet
{
    public class FleetPatient
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Age, CardNumber, Dob and SecondaryPhone are object. A caller gets a boxed primitive, a
        /// JToken or null and must check the type before use.
        /// </summary>
        [JsonProperty("age")]
        public object Age { get; set; }

        [JsonProperty("card_number")]
        public object CardNumber { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("modified")]
        public DateTime Modified { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("dob")]
        public object Dob { get; set; }

        [JsonProperty("gender")]
        public int Gender { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("is_external")]
        public bool IsExternal { get; set; }

        [JsonProperty("secondary_phone")]
        public object SecondaryPhone { get; set; }

        /// <summary>
        /// Customer is an int reference here, not the Customer object that OrderResponse nests
        /// separately.
        /// </summary>
        [JsonProperty("customer")]
        public int Customer { get; set; }
    }
}
