/*
 * Plain data record for a patient travel request, holding passport, flight, vaccination and audit
 * fields, with no behavior of its own.
 */
using System;

namespace IPatient.Models.Arguments
{
    public class PatientTravelRequest
    {
        public int Id { get; set; } 
        public long PatientId { get; set; }
        public string PatientName { get; set; }
        public string PassportNumber { get; set; }
        public string FlightNumber { get; set; }
        public DateTime FlightDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Only ModifiedDate can be null; FlightDate and CreatedDate hold DateTime.MinValue when
        /// they are never assigned.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
        public bool Status { get; set; }
        public string ReferenceNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public string VaccinationStatus { get; set; }
        public string VaccinationType { get; set; } 
        public string CountryName { get; set; }

    }
}
