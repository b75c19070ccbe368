using Newtonsoft.Json;

namespace IPatient.Models.Maps
{
    /// <summary>
    /// A suggestion split for display: the place's name and the rest of its address.
    /// </summary>
    public class StructuredFormatting
    {
        [JsonProperty("main_text")]
        public string MainText { get; set; }

        [JsonProperty("secondary_text")]
        public string SecondaryText { get; set; }
    }
}
