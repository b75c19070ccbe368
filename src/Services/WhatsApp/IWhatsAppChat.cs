/*
 * Opens a chat with phoneNumber in the app picked by Apps, returning whether that worked.
 */
using IPatient.Models.Enums;
using System.Threading.Tasks;

namespace IPatient.Services.WhatsApp
{
    public interface IWhatsAppChat
    {
        Task<bool> OpenWhatsApp(string phoneNumber, Apps app);
    }
}
