namespace IPatient.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Partial is for RequestTrackingView. 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestTrackingView : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestTrackingView"/> class.
        /// </summary>
        public RequestTrackingView()
        {
            // Builds the XAML tree; the view model is attached by
            // ViewModelLocator.AutoWireViewModel, and bindings then resolve against UserRequest.
            InitializeComponent();
        }
    }
}
