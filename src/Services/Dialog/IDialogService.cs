/*
 * Shows an awaitable alert with a message, a title and one button.
 */
using System.Threading.Tasks;

namespace IPatient.Services.Dialog
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);
    }
}
