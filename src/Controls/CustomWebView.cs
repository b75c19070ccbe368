using Xamarin.Forms;

namespace IPatient.Controls
{
    /// <summary>
    /// A web view that the platform renderer opens in its PDF viewer when IsPDF is set.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty IsPDFProperty =
            BindableProperty.Create(nameof(IsPDF), typeof(bool), typeof(CustomWebView), false);

        public bool IsPDF
        {
            get => (bool)GetValue(IsPDFProperty);
            set => SetValue(IsPDFProperty, value);
        }
    }
}
