/*
 * Holds a patient's health readings of four kinds: blood sugar, blood pressure with pulse, body
 * weight and medicines. Each reading carries its own TrackID and the PatientID it belongs to, and
 * PatientHealthTrack groups the readings into one list per kind.
 */
using System;
using System.Collections.Generic;

namespace IPatient.Models.HealthTrack
{
    /// <summary>
    /// A patient's recorded readings. Only the list of the type asked for is set; the others stay
    /// null.
    /// </summary>
    public class PatientHealthTrack
    {
        public List<SugarTrack> TrackSugar { get; set; }
        public List<BPTrack> TrackBP { get; set; }
        public List<WeightTrack> TrackWeight { get; set; }
        public List<MedicineTrack> TrackMedicines { get; set; }
    }

    public class SugarTrack
    {
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        /// <summary>
        /// A byte rather than a bool, so it can hold more than two values.
        /// </summary>
        public byte BeforeAfter { get; set; }
        public decimal SugarLevel { get; set; }
        public DateTime RecordDateTime { get; set; }
    }

    public class BPTrack
    {
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public int Systolic { get; set; }
        public int Diastolic { get; set; }
        public int Pulse { get; set; }
        /// <summary>
        /// Nullable, unlike the RecordDateTime of the other kinds, so a blood pressure reading may
        /// arrive without a time.
        /// </summary>
        public DateTime? RecordDateTime { get; set; }
    }

    public class WeightTrack
    {
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public decimal BodyWeight { get; set; }
        public DateTime RecordDateTime { get; set; }
    }

    public class MedicineTrack
    {
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public string MedicineName { get; set; }
        public byte MedicineType { get; set; }
        public DateTime RecordDateTime { get; set; }
        /// <summary>
        /// Decimal, so a dose need not be a whole number.
        /// </summary>
        public decimal Quantity { get; set; }
        public byte PerDayOrWeek { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int CourseDays { get; set; }
        public bool Notify { get; set; }
    }
}
