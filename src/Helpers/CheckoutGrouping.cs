/*
 * Pairs a Family with its test count and amount, and HeightRequestConverter sizes checkout views
 * from sequences of these.
 */
using IPatient.Models;

namespace IPatient.Helpers
{
    public class CheckoutGrouping
    {
        public Family Family { get; set; }
        public int TotalTest { get; set; }
        public decimal Amount { get; set; }

    }
}
