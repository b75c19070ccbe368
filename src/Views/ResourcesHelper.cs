using Sharpnado.MaterialFrame;
using Xamarin.Forms;

namespace IPatient.Views
{
    /// <summary>
    /// Sets the Dynamic* theme keys that the styles read: the acrylic look or the plain light one.
    /// </summary>
    public static class ResourcesHelper
    {
        public static void SetAcrylic(bool isAcrylic)
        {
            var resources = Application.Current.Resources;
            resources["DynamicMaterialTheme"] = isAcrylic ? MaterialFrame.Theme.Acrylic : MaterialFrame.Theme.Light;
            resources["DynamicBlurStyle"] = MaterialFrame.BlurStyle.Light;
            resources["DynamicElevation"] = isAcrylic ? 0 : 4;
            resources["DynamicBackgroundColor"] = resources[isAcrylic ? "AcrylicSurface" : "Secondary"];
            resources["DynamicTextPrimaryColor"] = resources["TextPrimaryColor"];
            resources["DynamicTextSecondaryColor"] = resources["TextSecondaryColor"];
            resources["DynamicTextTernaryColor"] = resources["TextTernaryColor"];
            resources["DynamicPrimaryColor"] = resources["PrimaryColor"];
            resources["DynamicPrimaryOnBackgroundColor"] = resources["Primary"];
        }
    }
}
