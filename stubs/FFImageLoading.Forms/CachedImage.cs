// Stand-in for the FFImageLoading.Forms package (not served here): CachedImage, an image view with no
// decoding or cache. It keeps Source and Aspect, and passes its BindingContext on to the Source, so an
// image source with bound properties (a FileImageSource whose File is bound) resolves as in Image.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(CachedImage), default(ImageSource),
            propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).OnSourceChanged((ImageSource)newValue));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Source != null)
            {
                SetInheritedBindingContext(Source, BindingContext);
            }
        }

        void OnSourceChanged(ImageSource source)
        {
            if (source != null)
            {
                SetInheritedBindingContext(source, BindingContext);
            }
        }
    }
}
