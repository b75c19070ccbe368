/*
 * Row shape for notifications saved by NotificationdbService, with an auto-incrementing integer
 * key.
 */
using SQLite;
using System;

namespace IPatient.Services.DataBase
{
    [Table("NotificationTable")]
    public class NotificationTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// AddNotification always sets this to false for a new row.
        /// </summary>
        public bool IsRead { get; set; }
        public DateTime NotificationDate { get; set; }
        public string MobileNo { get; set; }
        public string Message { get; set; }
        public string UUID { get; set; }
        public long PatientID { get; set; }
        public string PatientName { get; set; }
        public string PatientNumber { get; set; }
        public string NotificationType { get; set; }
        /// <summary>
        /// AddNotification does not fill this, so newly saved rows leave it null.
        /// </summary>
        public string Token { get; set; }
        public string Platform { get; set; }
        public bool MergeStatus { get; set; }
        public string CaseNumber { get; set; }
    }

}
