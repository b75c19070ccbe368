/*
 * Adds one Notification record, returning an int whose meaning the implementation sets.
 */
using IPatient.Models.Notification;
using System.Threading.Tasks;

namespace IPatient.Services.BO
{
    public interface INotificationdbService
    {
        Task<int> AddNotification(Notification notification);
    }
}
