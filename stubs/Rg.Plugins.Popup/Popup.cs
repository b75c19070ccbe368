// Stand-in for the Rg.Plugins.Popup package (not served here): PopupPage, the popup navigation stack and the
// animation the XAML sets. Nothing is drawn: a pushed popup is parented to Application.Current (so app
// resources and DynamicResource resolve), marked platform-enabled and sent Appearing; a popped one is sent
// Disappearing and unparented. Popping an empty stack faults with IndexOutOfRangeException, as the real one does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page)
        {
            Page = page;
        }

        public PopupPage Page { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushed;
        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; set; } = new PopupStackNavigation();
    }

    sealed class PopupStackNavigation : IPopupNavigation
    {
        readonly object _gate = new object();
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_gate)
                {
                    return _stack.ToList();
                }
            }
        }

        /// <summary>
        /// The animate argument is ignored and the page's Animation is never called; the package
        /// plays the Animation on push when animate is true and completes the task only after it
        /// ends.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(page)));
            }
            lock (_gate)
            {
                if (_stack.Contains(page))
                {
                    return Task.FromException(new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again"));
                }
                _stack.Add(page);
            }
            page.Parent = Application.Current;
            EnablePlatform(page);
            page.SendAppearing();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The animate argument is ignored here too, so the popup leaves at once; the package runs
        /// the Animation's Disappearing before removing the page when animate is true.
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_gate)
            {
                if (_stack.Count == 0)
                {
                    return Task.FromException(new IndexOutOfRangeException("No Page in PopupStack"));
                }
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }

        // What a renderer does: every element on screen is platform-enabled (dialogs on the page need it).
        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                EnablePlatform(child);
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // The app imports this namespace but calls none of its extension methods.
    public static class NavigationExtension
    {
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    // Nothing is drawn here, so the animation holds its settings and completes at once.
    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;

        public void Preparing(View content, PopupPage page)
        {
        }

        public void Disposing(View content, PopupPage page)
        {
        }

        public Task Appearing(View content, PopupPage page) => Task.CompletedTask;

        public Task Disappearing(View content, PopupPage page) => Task.CompletedTask;
    }
}
