/*
 * Deserialization target for one order read back from the service. Scalar order fields sit
 * alongside a nested Customer, FleetPatient and NexusPatientResponse, plus lists of ScanType and
 * NexusCustomerAddressResponse. Non-nullable value types (ints, bools, DateTimes) make Newtonsoft
 * throw on a JSON null, while object-typed members accept any token. A null arriving in a typed
 * field therefore fails the whole read. Many fields are strings or objects, so numeric and date
 * work needs explicit conversion by the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IPatient.Models.Fleet
{
	public class OrderResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// State is free text, so comparisons depend on exact spelling and case.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Coordinates are strings, unlike the doubles in the request-side NexusCustomerAddress.
        /// </summary>
        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        /// <summary>
        /// Value, GivenValue and CalculatedValue are all strings. Arithmetic needs parsing first,
        /// and nothing here keeps the three consistent with each other.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Each entry pairs a Scan with its order and count values. A missing key leaves the list
        /// null rather than empty.
        /// </summary>
        [JsonProperty("scan_types")]
        public List<ScanType> ScanTypes { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }

        [JsonProperty("patient")]
        public FleetPatient Patient { get; set; }

        [JsonProperty("assigned_rider")]
        public object AssignedRider { get; set; }

        /// <summary>
        /// nexus_customer is a JSON array here, although the request Order sends a single
        /// nexus_customer_address object.
        /// </summary>
        [JsonProperty("nexus_customer")]
        public List<NexusCustomerAddressResponse> NexusCustomer { get; set; }

        [JsonProperty("nexus_patient")]
        public NexusPatientResponse NexusPatient { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("modified")]
        public DateTime Modified { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Pickup is a non-nullable DateTime. Newtonsoft parses ISO 8601 text, and a null value
        /// throws.
        /// </summary>
        [JsonProperty("pickup")]
        public DateTime Pickup { get; set; }

        [JsonProperty("additional_notes")]
        public object AdditionalNotes { get; set; }

        [JsonProperty("given_value")]
        public string GivenValue { get; set; }

        [JsonProperty("calculated_value")]
        public string CalculatedValue { get; set; }

        [JsonProperty("address_type")]
        public object AddressType { get; set; }

        [JsonProperty("order_type")]
        public int OrderType { get; set; }

        [JsonProperty("sms_sent_to_customer")]
        public bool SmsSentToCustomer { get; set; }

        /// <summary>
        /// CompletedAt, ReachedAt, CollectedAt and AcknowledgedAt are object. With Newtonsoft's
        /// default date handling, an ISO date string arrives boxed as a DateTime; anything else
        /// arrives as a string, number or null.
        /// </summary>
        [JsonProperty("completed_at")]
        public object CompletedAt { get; set; }

        [JsonProperty("reached_at")]
        public object ReachedAt { get; set; }

        [JsonProperty("collected_at")]
        public object CollectedAt { get; set; }

        /// <summary>
        /// Rider and acknowledgement coordinates are object too, so each may come back as a string,
        /// a double, a long or null, depending on the JSON.
        /// </summary>
        [JsonProperty("rider_reached_latitude")]
        public object RiderReachedLatitude { get; set; }

        [JsonProperty("rider_reached_longitude")]
        public object RiderReachedLongitude { get; set; }

        [JsonProperty("rider_collection_latitude")]
        public object RiderCollectionLatitude { get; set; }

        [JsonProperty("rider_collection_longitude")]
        public object RiderCollectionLongitude { get; set; }

        [JsonProperty("acknowledged_latitude")]
        public object AcknowledgedLatitude { get; set; }

        [JsonProperty("acknowledged_longitude")]
        public object AcknowledgedLongitude { get; set; }

        [JsonProperty("acknowledged_at")]
        public object AcknowledgedAt { get; set; }

        /// <summary>
        /// Boolean flags default to false when the key is absent, so absence and an explicit false
        /// look the same.
        /// </summary>
        [JsonProperty("urgent_delivery")]
        public bool UrgentDelivery { get; set; }

        [JsonProperty("is_fasting")]
        public bool IsFasting { get; set; }

        [JsonProperty("needs_review")]
        public bool NeedsReview { get; set; }

        [JsonProperty("was_auto_assigned")]
        public bool WasAutoAssigned { get; set; }

        [JsonProperty("was_manual_assigned")]
        public bool WasManualAssigned { get; set; }

        [JsonProperty("allow_manual_assignment")]
        public bool AllowManualAssignment { get; set; }

        [JsonProperty("is_covid")]
        public bool IsCovid { get; set; }

        [JsonProperty("is_exempted_from_auto_assignment")]
        public bool IsExemptedFromAutoAssignment { get; set; }

        [JsonProperty("fulfillment_method")]
        public int FulfillmentMethod { get; set; }

        [JsonProperty("is_external")]
        public bool IsExternal { get; set; }

        [JsonProperty("total_follow_ups")]
        public int TotalFollowUps { get; set; }

        [JsonProperty("is_follow_up_addressed")]
        public bool IsFollowUpAddressed { get; set; }

        [JsonProperty("prescription_image")]
        public object PrescriptionImage { get; set; }

        /// <summary>
        /// Uuid is kept as a raw string rather than a Guid, so no format check happens on read.
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("is_unverified_by_rider")]
        public bool IsUnverifiedByRider { get; set; }

        [JsonProperty("nexus_case_number")]
        public object NexusCaseNumber { get; set; }

        [JsonProperty("is_medicine_and_specific_time")]
        public bool IsMedicineAndSpecificTime { get; set; }

        [JsonProperty("unique_nexus_case_number")]
        public object UniqueNexusCaseNumber { get; set; }

        [JsonProperty("is_registered_in_nexus")]
        public bool IsRegisteredInNexus { get; set; }

        [JsonProperty("paid_amount")]
        public object PaidAmount { get; set; }

        [JsonProperty("transaction_id")]
        public object TransactionId { get; set; }

        [JsonProperty("coupon_number")]
        public object CouponNumber { get; set; }

        [JsonProperty("content_type")]
        public int ContentType { get; set; }

        [JsonProperty("vertical")]
        public int Vertical { get; set; }

        /// <summary>
        /// CreatedBy, CustomerAddress, DailyAllocation, Region and City are integer references. A
        /// missing key reads as 0, and a null throws.
        /// </summary>
        [JsonProperty("created_by")]
        public int CreatedBy { get; set; }

        [JsonProperty("customer_address")]
        public int CustomerAddress { get; set; }

        [JsonProperty("collection_center")]
        public object CollectionCenter { get; set; }

        [JsonProperty("problem_string")]
        public object ProblemString { get; set; }

        [JsonProperty("cancellation_string")]
        public object CancellationString { get; set; }

        [JsonProperty("reassignment_string")]
        public object ReassignmentString { get; set; }

        [JsonProperty("reschedule_string")]
        public object RescheduleString { get; set; }

        [JsonProperty("daily_allocation")]
        public int DailyAllocation { get; set; }

        [JsonProperty("hear_about")]
        public object HearAbout { get; set; }

        [JsonProperty("order_source")]
        public object OrderSource { get; set; }

        [JsonProperty("region")]
        public int Region { get; set; }

        [JsonProperty("completed_by")]
        public object CompletedBy { get; set; }

        [JsonProperty("source_order")]
        public object SourceOrder { get; set; }

        [JsonProperty("delay_reason")]
        public object DelayReason { get; set; }

        [JsonProperty("city")]
        public int City { get; set; }
    }
}
