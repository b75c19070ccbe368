/*
 * Bindable form state for a patient request, with a nested Position for coordinates. Most setters
 * go through MvvmHelpers SetProperty, so bound views refresh when those values change.
 */
using IPatient.Models.LookUps;
using MvvmHelpers;
using System;
using System.Collections.Generic;

namespace IPatient.Models.Arguments
{
    public class EmailArgument : BaseViewModel
    {
        private string mobileNo;
        private string patienName;
        private string patienNumber;
        private string address;
        private Position location;

        private int template;
        private bool isAttachemtAvailble;
        private byte[] attachment;
        private string attachementName;

        /// <summary>
        /// PatientID, TimeSlot, DateTime and TestList are plain auto-properties and raise no
        /// PropertyChanged, so a bound view does not see later assignments to them.
        /// </summary>
        public long PatientID { get; set; }
        public String MobileNo { get => mobileNo; set { SetProperty(ref mobileNo, value); } }
        public String PatienName { get => patienName; set { SetProperty(ref patienName, value); } }
        public String PatienNumber { get => patienNumber; set { SetProperty(ref patienNumber, value); } }
        public String Address { get => address; set { SetProperty(ref address, value); } }
        public Position Location { get => location; set { SetProperty(ref location, value); } }
        public TimeSlots TimeSlot { get; set; }
        public int Template { get => template; set { SetProperty(ref template, value); } }

        public DateTime? DateTime { get; set; }

        public bool IsAttachemtAvailble { get => isAttachemtAvailble; set { SetProperty(ref isAttachemtAvailble, value); } }
        /// <summary>
        /// SetProperty compares arrays by reference. A new array with identical bytes still raises
        /// a change, while editing bytes in place raises none.
        /// </summary>
        public byte[] Attachment { get => attachment; set { SetProperty(ref attachment, value); } }
        public string AttachementName { get => attachementName; set { SetProperty(ref attachementName, value); } }


        public List<LookUp> TestList { get; set; }
    }

    /// <summary>
    /// Not observable: replacing Location notifies, but changing Latitude or Longitude on the same
    /// instance does not.
    /// </summary>
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

    }
}
