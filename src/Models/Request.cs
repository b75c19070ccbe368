/*
 * Summarises one request: its ID text, patient name and mobile, date, and the type and status
 * taken from Enums.
 */
using System;

namespace IPatient.Models
{
    public class Request
    {
        public string RequestID { get; set; }
        public string PatientName { get; set; }
        public string PatientMobile { get; set; }
        public Enums.RequestType Type { get; set; }
        public DateTime RequestDate { get; set; }
        public Enums.RequestStatus Status { get; set; }
    }
}
