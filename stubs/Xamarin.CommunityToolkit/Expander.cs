// Stand-in for the Xamarin.CommunityToolkit package (not served here): the Expander the app's XAML uses, plus
// one small type in each toolkit namespace the app imports with `using` (those namespaces must exist).
// The Expander lays Header over Content in its own visual tree, so both inherit its BindingContext.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : TemplatedView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
            nameof(Header), typeof(View), typeof(Expander), default(View),
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).Place(0, (View)oldValue, (View)newValue));

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(Expander), default(View),
            propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).Place(1, (View)oldValue, (View)newValue));

        // Header first, then Content; the stack is the expander's one templated child.
        readonly StackLayout _stack = new StackLayout { Spacing = 0 };

        public Expander()
        {
            ControlTemplate = new ControlTemplate(() => _stack);
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        // A TemplatedView does not pass its BindingContext to its templated child by itself: pass it on,
        // so the rows bound inside Header and Content see the expander's item.
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(_stack, BindingContext);
        }

        void Place(int slot, View oldView, View newView)
        {
            if (oldView != null)
            {
                _stack.Children.Remove(oldView);
            }
            if (newView == null)
            {
                return;
            }
            // Header always goes on top; Content goes after the header when there is one.
            var index = slot == 0 ? 0 : (Header != null && _stack.Children.Contains(Header) ? 1 : 0);
            _stack.Children.Insert(index, newView);
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    // Imported by the app, nothing used from it.
    public class ToastOptions
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    // Imported by the app, nothing used from it.
    public static class NavigableElementExtensions
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    // Imported by the app, nothing used from it.
    public static class TouchEffect
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    // Imported by the app, nothing used from it.
    public class LocalizationResourceManager
    {
    }
}

namespace Xamarin.CommunityToolkit.Core
{
    // Imported by the app, nothing used from it.
    public abstract class MediaSource : Element
    {
    }
}
