/*
 * Describes one patient with name, sex, birth date, contact, family and case fields plus merge
 * flags; UserService keeps a list of these as JSON inside the cached login row.
 */
using System;
using System.Collections.Generic;

namespace IPatient.Models.Patient
{
    public class PatientInfo
    {
        /// <summary>
        /// Sets both flags to false and gives IsToMergePatients an empty list, so callers can add
        /// IDs without first checking for null.
        /// </summary>
        public PatientInfo()
        {
            IsDefault = false;
            IsToMerge = false;
            IsToMergePatients = new List<long>();
        }
        public long ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string FHName { get; set; }
        /// <summary>
        /// A byte, not Enums.Gender, so Gender.UNKNOWN must be cast to byte before comparing.
        /// </summary>
        public byte Sex { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset birth date reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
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
        public Int64? FamilyID { get; set; }
        public string FamilyRelation { get; set; }
        public string RelationDescription { get; set; }
        public DateTime LatestCaseDate { get; set; }
        public int CaseCount { get; set; }
        public bool IsToMerge { get; set; }
        public bool IsDefault { get; set; }
        public List<long> IsToMergePatients { get; set; }
    }
}
