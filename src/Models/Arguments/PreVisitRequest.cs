/*
 * Plain data record for a pre-visit request, holding identifiers, status, comments and audit
 * fields, with no behavior of its own.
 */
using System;

namespace IPatient.Models.Arguments
{
    public class PreVisitRequest
    {
        public long RequestId { get; set; }
        public long PatientId { get; set; }
        public string RequestNo { get; set; }
        public string ExternalSystemID { get; set; }
        /// <summary>
        /// RequestStatus and ServiceType are raw integers, and this type gives no meaning to their
        /// values.
        /// </summary>
        public int RequestStatus { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string ClientName { get; set; }
        public string Comments { get; set; }
        public int ServiceType { get; set; }
        public string TestCode { get; set; }
        public string ApprovedComments { get; set; }
        public string RejectedComments { get; set; }
        public bool IsHomeCare { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Only ModifiedDate is nullable; RegistrationDate defaults to DateTime.MinValue.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
    }
}
