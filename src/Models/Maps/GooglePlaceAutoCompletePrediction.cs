using Newtonsoft.Json;

namespace IPatient.Models.Maps
{
    /// <summary>
    /// One suggestion of a Places Autocomplete reply; PlaceId asks for its details.
    /// </summary>
    public class GooglePlaceAutoCompletePrediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("structured_formatting")]
        public StructuredFormatting StructuredFormatting { get; set; }
    }
}
