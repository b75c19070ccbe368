/*
 * One test or scan entry listed inside ScanType. Code is an int, the same type as the entries of
 * Order.TestCodes.
 */
using System;
using Newtonsoft.Json;

namespace IPatient.Models.Fleet
{
    public class Scan
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("modified")]
        public DateTime Modified { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Value is a string, so any numeric use needs parsing first.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// NeedsFasting and IsCovid apply to a single scan, next to the order-level IsFasting and
        /// IsCovid in OrderResponse. Nothing here links the two levels.
        /// </summary>
        [JsonProperty("needs_fasting")]
        public bool NeedsFasting { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("is_allowed")]
        public bool IsAllowed { get; set; }

        [JsonProperty("is_covid")]
        public bool IsCovid { get; set; }

        [JsonProperty("is_medicine_and_specific_time")]
        public bool IsMedicineAndSpecificTime { get; set; }

        [JsonProperty("vertical")]
        public int Vertical { get; set; }
    }
}
