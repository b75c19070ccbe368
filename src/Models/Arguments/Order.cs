/*
 * Request payloads for placing an order. Order serializes through Newtonsoft.Json under snake_case
 * names and nests a NexusCustomerAddress and a NexusPatient. OrderArgument wraps an Order together
 * with an optional attachment, and PatientMergeRequest is a separate record with no attributes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace IPatient.Models.Arguments
{
    public class Order
    {
        /// <summary>
        /// Date is a string, so whatever format the caller writes is sent unchanged, with no
        /// DateTime conversion.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("nexus_customer_address")]
        public NexusCustomerAddress NexusCustomerAddress { get; set; }

        [JsonProperty("nexus_patient")]
        public NexusPatient NexusPatient { get; set; }

        [JsonProperty("test_codes")]
        public List<int> TestCodes { get; set; }

        [JsonProperty("time_slot")]
        public int TimeSlot { get; set; }

        /// <summary>
        /// Nullable, so under Newtonsoft's default null handling an unset value is written as JSON
        /// null rather than 0.
        /// </summary>
        [JsonProperty("customer_address_id")]
        public int? CustomerAddressId { get; set; }
    }

    public class NexusPatient
    {
        [JsonProperty("nexus_id")]
        public int NexusId { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }

        /// <summary>
        /// object-typed members write whatever value is assigned. When they are left null, null is
        /// sent.
        /// </summary>
        [JsonProperty("fh_name")]
        public object FhName { get; set; }

        [JsonProperty("sex")]
        public int Sex { get; set; }

        [JsonProperty("date_of_birth")]
        public string DateOfBirth { get; set; }

        [JsonProperty("blood_group")]
        public string BloodGroup { get; set; }

        [JsonProperty("marital_status")]
        public int MaritalStatus { get; set; }

        [JsonProperty("marital_status_description")]
        public string MaritalStatusDescription { get; set; }


        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("age_sex")]
        public string AgeSex { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("user_id")]
        public object UserId { get; set; }

        [JsonProperty("patient_number")]
        public string PatientNumber { get; set; }

        [JsonProperty("family_id")]
        public object FamilyId { get; set; }

        [JsonProperty("family_relation")]
        public object FamilyRelation { get; set; }

        [JsonProperty("relation_description")]
        public object RelationDescription { get; set; }
    }

    public class NexusCustomerAddress
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Coordinates are doubles here, whereas NexusCustomerAddressResponse reads them back as
        /// strings.
        /// </summary>
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("nexus_id")]
        public int NexusId { get; set; }
    }

    /// <summary>
    /// No JSON attributes. The attachment fields sit beside Order rather than inside it, so they
    /// are not part of Order's JSON.
    /// </summary>
    public class OrderArgument
    {
        public Order Order { get; set; }
        public bool IsAttachemtAvailble { get; set; }
        public byte[] Attachment { get; set; }
        public string AttachementName { get; set; }
    }


    /// <summary>
    /// Properties serialize under their C# names. CreatedDate and ModifiedDate are nullable and may
    /// stay unset.
    /// </summary>
    public class PatientMergeRequest
    {
        public long RequestId { get; set; }
        public long PatientId { get; set; }
        public string PatientName { get; set; }
        public string ToMerged { get; set; }
        public int RequestStatus { get; set; }
        public string Comments { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }



    }
}
