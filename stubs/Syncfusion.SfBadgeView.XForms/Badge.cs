// Stand-in for Syncfusion.SfBadgeView.XForms (Syncfusion Essential Studio for Xamarin.Forms): only the two names
// that the app's using aliases (TestViewModel) point at. The app uses neither.
namespace Syncfusion.SfBadgeView.XForms
{
    public class Badge
    {
    }

    public enum BadgePosition
    {
        TopRight,
        TopLeft,
        BottomLeft,
        BottomRight
    }
}
