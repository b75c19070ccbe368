/*
 * View model reached from the main screen's floating button; initialization adds nothing and
 * passes navigation data straight to the base InitializeAsync.
 */
using System.Threading.Tasks;
using IPatient.Models;
using IPatient.Services;
using IPatient.Views;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using IPatient.Models.LookUps;

namespace IPatient.ViewModels
{
    public class WebControlViewModel : ViewModelBase
    {
        #region Methods
        public override Task InitializeAsync(object navigationData)
        {
            return base.InitializeAsync(navigationData);
        }
        #endregion
    }
}
