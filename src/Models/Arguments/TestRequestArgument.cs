/*
 * Gathers what a test request carries: contact and address, map position, time slot and date, the
 * selected tests, an optional attachment, notes, amounts and payment type.
 */
using IPatient.Models.LookUps;
using IPatient.Models.Tests;
using System;
using System.Collections.Generic;

namespace IPatient.Models.Arguments
{
    public class TestRequestArgument
    {
        public string MobileNo { get; set; }
        public string Address { get; set; }
        public string AddressID { get; set; }
        public Position Location { get; set; }
        public TimeSlots TimeSlot { get; set; }
        public TimeSlots TimeSlotID { get; set; }
        public DateTime? DateTime { get; set; }

        public List<TestLookUp> Tests { get; set; }

        /// <summary>
        /// This flag is stored separately from Attachment, and nothing in this type keeps the two
        /// consistent.
        /// </summary>
        public bool IsAttachemtAvailble { get; set; }
        public Byte[] Attachment { get; set; }
        public string AttachementName { get; set; }
        public string AdditionalNotes { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Amount and AmountPaid are independent values; neither is derived from the other or from
        /// Tests.
        /// </summary>
        public decimal AmountPaid { get; set; }
        public Enums.PaymentType PaymentType { get; set; }


    }
}
