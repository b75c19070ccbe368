/*
 * Pairs one Family with its list of Cart entries, as a plain data holder.
 */
using IPatient.Models;
using System.Collections.Generic;

namespace IPatient.Helpers
{
    public class CartGrouping
    {
        public Family Family { get; set; }
        public List<Cart> Carts { get; set; }

    }
}
