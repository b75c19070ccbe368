/*
 * Defines four sqlite-net tables, for blood pressure, medicines, sugar and weight readings, which
 * DbClient creates on first connection. Each has its own auto-incrementing ID plus separate
 * TrackID and PatientID long columns and a record timestamp.
 */
using SQLite;
using System;

namespace IPatient.Services.DataBase
{
    [Table("TrackBPTable")]
    public class TrackBPTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }        
        /// <summary>
        /// TrackID is a plain column, not the key; the primary key is ID.
        /// </summary>
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public int Systolic { get; set; }
        public int Diastolic { get; set; }
        public int Pulse { get; set; }
        /// <summary>
        /// Nullable here, unlike RecordDateTime in the other three tables, so a blood pressure row
        /// may have no timestamp.
        /// </summary>
        public DateTime? RecordDateTime { get; set; }
    }

    [Table("TrackMedicinesTable")]
    public class TrackMedicinesTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }        
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public string MedicineName { get; set; }
        /// <summary>
        /// MedicineType and PerDayOrWeek are stored as single bytes.
        /// </summary>
        public byte MedicineType { get; set; }
        public DateTime RecordDateTime { get; set; }
        public decimal Quantity { get; set; }
        public byte PerDayOrWeek { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int CourseDays { get; set; }
        public bool Notify { get; set; }
    }

    [Table("TrackSugarTable")]
    public class TrackSugarTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }        
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public byte BeforeAfter { get; set; }
        public decimal SugarLevel { get; set; }
        public DateTime RecordDateTime { get; set; }
    }

    [Table("TrackWeightTable")]
    public class TrackWeightTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }        
        public long TrackID { get; set; }
        public long PatientID { get; set; }
        public decimal BodyWeight { get; set; }
        public DateTime RecordDateTime { get; set; }
    }
}
