/*
 * Response-side counterparts of the NexusCustomerAddress and NexusPatient request models. Each
 * carries its own Id plus a NexusId and Created/Modified timestamps. OrderResponse holds a list of
 * the first and a single instance of the second. Several fields differ in type from the request
 * models, so values cannot be copied across without conversion.
 */
using System;
using Newtonsoft.Json;

namespace IPatient.Models.Fleet
{
    public class NexusCustomerAddressResponse
    {
        /// <summary>
        /// Id and NexusId are separate JSON fields, so one cannot stand in for the other.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("nexus_id")]
        public int NexusId { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("modified")]
        public DateTime Modified { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Latitude and Longitude are strings here, while NexusCustomerAddress sends doubles.
        /// double.Parse uses the current culture unless one is passed, which matters where the
        /// decimal separator is a comma.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        /// <summary>
        /// CustomerAddress is read as an integer reference, not a nested object.
        /// </summary>
        [JsonProperty("customer_address")]
        public int CustomerAddress { get; set; }
    }

    public class NexusPatientResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("nexus_id")]
        public int NexusId { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("modified")]
        public DateTime Modified { get; set; }

        [JsonProperty("age_sex")]
        public string AgeSex { get; set; }

        /// <summary>
        /// BloodGroup is an int here, while the request NexusPatient sends a string. A string
        /// value, if present, is read from blood_group_old.
        /// </summary>
        [JsonProperty("blood_group")]
        public int BloodGroup { get; set; }

        [JsonProperty("blood_group_old")]
        public string BloodGroupOld { get; set; }

        [JsonProperty("date_of_birth")]
        public string DateOfBirth { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("family_description")]
        public object FamilyDescription { get; set; }

        [JsonProperty("family_id")]
        public object FamilyId { get; set; }

        [JsonProperty("family_relation")]
        public object FamilyRelation { get; set; }

        [JsonProperty("relation_description")]
        public object RelationDescription { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("fh_name")]
        public object FhName { get; set; }

        [JsonProperty("sex")]
        public int Sex { get; set; }

        [JsonProperty("marital_status")]
        public int MaritalStatus { get; set; }

        [JsonProperty("marital_status_description")]
        public string MaritalStatusDescription { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        
        [JsonProperty("patient_number")]
        public string PatientNumber { get; set; }

        [JsonProperty("user_id")]
        public object UserId { get; set; }

        [JsonProperty("card_number")]
        public object CardNumber { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Patient is an integer reference, like FleetPatient.Customer.
        /// </summary>
        [JsonProperty("patient")]
        public int Patient { get; set; }
    }
}
