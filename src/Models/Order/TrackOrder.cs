using IPatient.Models.Fleet;
using Newtonsoft.Json;

namespace IPatient.Models.Order
{
    /// <summary>
    /// A home-sampling order's status from the fleet service. State is one of the lower-case
    /// RequestStatus names; AssignedRider is null until a rider is assigned.
    /// </summary>
    public class TrackOrder
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("patient")]
        public FleetPatient Patient { get; set; }

        [JsonProperty("customer_address")]
        public NexusCustomerAddressResponse CustomerAddress { get; set; }

        [JsonProperty("assigned_rider")]
        public Customer AssignedRider { get; set; }
    }
}
