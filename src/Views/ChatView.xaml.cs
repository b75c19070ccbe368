/*
 * Code-behind whose constructor loads the view's XAML layout, compiled ahead of time.
 */
namespace IPatient.Views
{
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatView
    {
        public ChatView()
        {
            InitializeComponent();
        }
    }
}
