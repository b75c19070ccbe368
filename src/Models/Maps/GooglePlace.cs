using Newtonsoft.Json.Linq;

namespace IPatient.Models.Maps
{
    /// <summary>
    /// A place picked on the map or from a Place Details reply.
    /// </summary>
    public class GooglePlace
    {
        public GooglePlace()
        {
        }

        /// <summary>
        /// Reads the "result" object of a Place Details reply: its name and geometry.location. A
        /// null object leaves every member unset.
        /// </summary>
        public GooglePlace(JObject result)
        {
            if (result != null)
            {
                Name = (string)result["name"];
                Latitude = (double?)result.SelectToken("geometry.location.lat") ?? 0;
                Longitude = (double?)result.SelectToken("geometry.location.lng") ?? 0;
            }
        }

        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
