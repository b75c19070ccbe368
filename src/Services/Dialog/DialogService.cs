/*
 * Shows a one-button alert through Acr.UserDialogs; the returned task completes when the alert is
 * dismissed.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace IPatient.Services.Dialog
{
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }
    }
}
