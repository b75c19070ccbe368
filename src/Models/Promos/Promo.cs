/*
 * Holds a file name and a URL string for one promo entry.
 */
namespace IPatient.Models.Promos
{
    public class Promo
    {
        public string FileName { get; set; }
        public string Url { get; set; }
    }
}
