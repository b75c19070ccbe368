/*
 * Carries one push notification's fields as plain settable properties, the type
 * INotificationdbService.AddNotification saves.
 */
using System;

namespace IPatient.Models.Notification
{
    /// <summary>
    /// A push notification's payload, as stored in NotificationTable.
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// A non-nullable DateTime, so an unset date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime NotificationDate { get; set; }
        public string MobileNo { get; set; }
        public string Message { get; set; }
        public string UUID { get; set; }
        public long PatientID { get; set; }
        public string PatientName { get; set; }
        public string PatientNumber { get; set; }
        public string NotificationType { get; set; }
        public string Platform { get; set; }
        public bool MergeStatus { get; set; }
        public string CaseNumber { get; set; }
    }
}
