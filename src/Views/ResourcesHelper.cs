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
            // TryGetValue also looks in the merged dictionaries, which the indexer skips.
            object Find(string key) => resources.TryGetValue(key, out var value) ? value : null;

            resources["DynamicMaterialTheme"] = isAcrylic ? MaterialFrame.Theme.Acrylic : MaterialFrame.Theme.Light;
            resources["DynamicBlurStyle"] = MaterialFrame.BlurStyle.Light;
            resources["DynamicElevation"] = isAcrylic ? 0 : 4;
            resources["DynamicBackgroundColor"] = Find(isAcrylic ? "AcrylicSurface" : "Secondary");
            resources["DynamicTextPrimaryColor"] = Find("TextPrimaryColor");
            resources["DynamicTextSecondaryColor"] = Find("TextSecondaryColor");
            resources["DynamicTextTernaryColor"] = Find("TextTernaryColor");
            resources["DynamicPrimaryColor"] = Find("PrimaryColor");
            resources["DynamicPrimaryOnBackgroundColor"] = Find("Primary");
        }
    }
}
