using System.Collections.Generic;
using Newtonsoft.Json;

namespace IPatient.Models.Maps
{
    /// <summary>
    /// A Places Autocomplete reply, in Google's JSON shape.
    /// </summary>
    public class GooglePlaceAutoCompleteResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("predictions")]
        public List<GooglePlaceAutoCompletePrediction> AutoCompletePlaces { get; set; }
    }
}
