/*
 * MessagingCenter message keys; each value equals its own constant name.
 */
namespace IPatient.ViewModels.Base
{
    public class MessageKeys
    {
        public const string ChangeTab = nameof(ChangeTab);
        
        public const string UserAdded = nameof(UserAdded);
    }
}
