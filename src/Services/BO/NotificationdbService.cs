/*
 * Writes a single notification into NotificationTable through the shared DbClient connection,
 * copying the incoming Notification's fields onto a new row.
 */
using System.Threading.Tasks;
using SQLite;
using IPatient.Models.Notification;
using IPatient.Services.DataBase;
using Xamarin.Forms;
using System;

namespace IPatient.Services.BO
{
    public class NotificationdbService : INotificationdbService
    {
        /// <summary>
        /// Static, and reassigned to the connection from DbClient by each constructor call.
        /// </summary>
        static SQLiteAsyncConnection db;

        public NotificationdbService()
        {
            db = DbClient.GetConnection();
        }

        /// <summary>
        /// Each new row starts with IsRead false and gets its ID from the auto-increment key; Token
        /// is left unset. Returns the row count from InsertAsync, or 0 when any exception occurs.
        /// </summary>
        public async Task<int> AddNotification(Notification notification)
        {
            try
            {
                var newNotification = new NotificationTable()
                {
                    IsRead = false,
                    Message = notification.Message,
                    CaseNumber = notification.CaseNumber,
                    MergeStatus = notification.MergeStatus,
                    MobileNo = notification.MobileNo,
                    NotificationDate = notification.NotificationDate,
                    NotificationType = notification.NotificationType,
                    PatientID = notification.PatientID,
                    PatientName = notification.PatientName,
                    PatientNumber = notification.PatientNumber,
                    Platform = notification.Platform,
                    UUID = notification.UUID
                };
                return await db.InsertAsync(newNotification);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

    }
}
