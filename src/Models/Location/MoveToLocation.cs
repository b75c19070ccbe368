using Xamarin.Forms.GoogleMaps;

namespace IPatient.Models.Location
{
    /// <summary>
    /// Where to move the map: a centre and a radius in kilometers.
    /// </summary>
    public class MoveToLocation
    {
        public Position Position { get; set; }
        public double Radius { get; set; }
    }
}
