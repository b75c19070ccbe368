using System.Collections.Generic;

namespace IPatient.Models.Maps
{
    /// <summary>
    /// A reverse Geocoding reply. The members are named as Google's JSON keys, so it deserializes
    /// without attributes.
    /// </summary>
    public class GeoCoding
    {
        public string status { get; set; }
        public List<GeoCodingResult> results { get; set; }
    }

    public class GeoCodingResult
    {
        public string formatted_address { get; set; }
    }
}
