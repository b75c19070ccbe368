/*
 * Carries a patient ID, an optional family ID, a name, relationship text, a mobile number and an
 * Added flag.
 */
using System;

namespace IPatient.Models
{
    public class Family
    {
        public Int64 PatientID { get; set; }
        public Int64? FamilyID { get; set; }
        public string Name { get; set; }
        public string Relationship { get; set; }
        public bool Added { get; set; }
        public string Mobile { get; set; }
    }
}
