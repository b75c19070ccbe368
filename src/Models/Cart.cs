/*
 * Holds one test together with one family record, with no logic of its own.
 */
namespace IPatient.Models
{
    public class Cart
    {
        public Models.Tests.Test Test { get; set; }
        public Family Family { get; set; }
    }
}
