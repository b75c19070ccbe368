/*
 * Maps one visit request record to and from JSON. Each property is bound by JsonProperty to a
 * camelCase key, so renaming a C# property leaves the JSON key unchanged, while editing the
 * attribute text changes it.
 */
using Newtonsoft.Json;
using System;

namespace IPatient.Models.PreVisit
{
    public class Visit
    {
        [JsonProperty("requestId")]
        public int RequestId { get; set; }

        [JsonProperty("patientId")]
        public int PatientId { get; set; }

        [JsonProperty("requestNo")]
        public string RequestNo { get; set; }

        [JsonProperty("externalSystemID")]
        public string ExternalSystemID { get; set; }

        /// <summary>
        /// A plain int rather than Enums.RequestStatus, so no enum conversion happens on read.
        /// </summary>
        [JsonProperty("requestStatus")]
        public int RequestStatus { get; set; }

        [JsonProperty("registrationDate")]
        public DateTime RegistrationDate { get; set; }

        [JsonProperty("clientName")]
        public string ClientName { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("serviceType")]
        public int ServiceType { get; set; }

        [JsonProperty("testCode")]
        public string TestCode { get; set; }

        [JsonProperty("approvedComments")]
        public string ApprovedComments { get; set; }

        [JsonProperty("rejectedComments")]
        public string RejectedComments { get; set; }

        [JsonProperty("isHomeCare")]
        public bool IsHomeCare { get; set; }

        [JsonProperty("modifiedBy")]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Nullable, unlike RegistrationDate, so a null value stays null; an absent
        /// registrationDate leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("modifiedDate")]
        public DateTime? ModifiedDate { get; set; }
    }
}
