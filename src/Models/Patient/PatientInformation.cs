/*
 * Holds one patient's profile for the merge pages. Only IsToMerge and IsDefault go through
 * MvvmHelpers' SetProperty; every other member is a plain auto-property, so changing one of those
 * after binding leaves the view showing the old value.
 */
using MvvmHelpers;
using System;
using System.Collections.Generic;

namespace IPatient.Models.Patient
{
    /// <summary>
    /// A copy of PatientInfo for the merge pages; IsToMerge and IsDefault notify, so the bound
    /// check boxes and colours follow changes made in place.
    /// </summary>
    public class PatientInformation : ObservableObject
    {
        /// <summary>
        /// Backing fields for the two notifying properties; write to them only through the
        /// properties, or no change event is raised.
        /// </summary>
        bool isToMerge;
        bool isDefault;

        public long ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string FHName { get; set; }
        public byte Sex { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string BloodGroup { get; set; }
        public byte MaritalStatus { get; set; }
        public string MaritalStatusDescription { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string AgeSex { get; set; }
        public string Location { get; set; }
        public string UserID { get; set; }
        public string PatientNumber { get; set; }
        /// <summary>
        /// Nullable, unlike ID, so code reading it must handle a missing value.
        /// </summary>
        public Int64? FamilyID { get; set; }
        public string FamilyRelation { get; set; }
        public string RelationDescription { get; set; }
        public DateTime LatestCaseDate { get; set; }
        public int CaseCount { get; set; }
        public bool IsToMerge
        {
            get => isToMerge;
            // SetProperty stores the value and raises PropertyChanged only when it differs, so
            // setting the same value again stays silent.
            set => SetProperty(ref isToMerge, value);
        }
        public bool IsDefault
        {
            get => isDefault;
            set => SetProperty(ref isDefault, value);
        }
        /// <summary>
        /// Starts null and is a plain List, so adding ids to it raises no notification.
        /// </summary>
        public List<long> IsToMergePatients { get; set; }
    }
}
