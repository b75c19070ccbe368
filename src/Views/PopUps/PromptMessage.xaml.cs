/*
 * Shows a popup page that presents a message in one of three panels (success, error or required),
 * chosen by a PropmptType value. The constructor builds the XAML layout, then makes one panel and
 * one command element visible for that type, then writes the message into that panel's label and
 * blanks the other two labels. The Prompt type reuses the error panel and its label but shows the
 * prompt command instead of the error command.
 */
using IPatient.Models.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PanCakeView = Xamarin.Forms.PancakeView;
using IPatient.ViewModels;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromptMessage : PopupPage
    {
        private string displayMessage;

        public PromptMessage(string message, PropmptType promptType)
        {
            // This must run first, because the named XAML elements used by the two setters below
            // are only assigned by this call; calling them earlier would hit null references.
            InitializeComponent();
            SetVisiblity(promptType);
            SetlabelText(promptType, message);
        }

        private void SetVisiblity(PropmptType promptType)
        {
       
            // Each case sets all seven elements explicitly, so the result does not depend on what
            // the XAML shows by default. An enum value without its own case gets the success
            // layout, matching the default branch in SetlabelText.
            switch (promptType)
            {
                case PropmptType.Sucess:
                    sucess.IsVisible = true;
                    required.IsVisible = false;
                    error.IsVisible = false;

                    sucessCommand.IsVisible = true;
                    errorCommand.IsVisible = false;
                    requiredCommand.IsVisible = false;
                    propmtCommand.IsVisible = false;
                    break;
                case PropmptType.Error:
                    error.IsVisible = true;
                    sucess.IsVisible = false;
                    required.IsVisible = false;

                    sucessCommand.IsVisible = false;
                    errorCommand.IsVisible = true;
                    requiredCommand.IsVisible = false;
                    propmtCommand.IsVisible = false;
                    break;
                case PropmptType.Required:
                    sucess.IsVisible = false;
                    error.IsVisible = false;
                    required.IsVisible = true;

                    sucessCommand.IsVisible = false;
                    errorCommand.IsVisible = false;
                    requiredCommand.IsVisible = true;
                    propmtCommand.IsVisible = false;
                    break;
                // Prompt pairs the error panel with propmtCommand, so the message must go to
                // errorLabel, which SetlabelText does for this case.
                case PropmptType.Prompt:
                    error.IsVisible = true;
                    sucess.IsVisible = false;
                    required.IsVisible = false;

                    sucessCommand.IsVisible = false;
                    errorCommand.IsVisible = false;
                    requiredCommand.IsVisible = false;
                    propmtCommand.IsVisible = true;
                    break;
                default:
                    sucess.IsVisible = true;
                    error.IsVisible = false;
                    required.IsVisible = false;

                    sucessCommand.IsVisible = true;
                    errorCommand.IsVisible = false;
                    requiredCommand.IsVisible = false;
                    propmtCommand.IsVisible = false;
                    break;
            }
        }

        private void SetlabelText(PropmptType promptType, string message)
        {
            // Label choice mirrors SetVisiblity: the label inside the visible panel receives the
            // message and the other two are set to string.Empty.
            switch (promptType)
            {
                case PropmptType.Sucess:
                    requestLabel.Text = message;
                    errorLabel.Text = string.Empty;
                    requiredLabel.Text = string.Empty;
                    break;
                case PropmptType.Error:
                    requestLabel.Text = string.Empty;
                    errorLabel.Text = message;
                    requiredLabel.Text = string.Empty;

                    break;
                case PropmptType.Required:
                    requestLabel.Text = string.Empty;
                    errorLabel.Text = string.Empty;
                    requiredLabel.Text = message;

                    break;
                case PropmptType.Prompt:
                    requestLabel.Text = string.Empty;
                    errorLabel.Text = message;
                    requiredLabel.Text = string.Empty;
                    break;
                default:
                    requestLabel.Text = message;
                    errorLabel.Text = string.Empty;
                    requiredLabel.Text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Each set raises PropertyChanged under the name DisplayMessage so bindings refresh. The
        /// constructor does not set this property; it fills the labels directly instead.
        /// </summary>
        public string DisplayMessage { get => displayMessage; set { displayMessage = value; OnPropertyChanged("DisplayMessage"); } }

        

    }
}
