// Stand-in for the phone platform (what Forms.Init and the renderers do), without pixels:
// services for Device, pages marked as rendered, Appearing/Disappearing as pages come and go,
// and alerts answered by a settable answerer and recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    /// <summary>What a real platform's Forms.Init and renderers would do, minus the pixels.</summary>
    public static class HeadlessPlatform
    {
        static readonly object Subscriber = new object();
        static readonly ConditionalWeakTable<Element, object> Hooked = new ConditionalWeakTable<Element, object>();

        /// <summary>Raised each time a page is sent Appearing (after its OnAppearing).</summary>
        public static event Action<Page> PageAppeared;

        /// <summary>Raised with a short line (title and message) for each alert.</summary>
        public static event Action<string> AlertShown;

        /// <summary>Alerts the app showed, in order.</summary>
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>How the "user" answers an alert. Default: false (cancel).</summary>
        public static Func<AlertArguments, bool> AnswerAlert { get; set; }

        /// <summary>Forms.Init: Device services, system resources, Application.Properties saved to propertiesFile
        /// (isolated storage in a folder beside it).
        /// May be called again (a new app start); it resets the record and the answerer.</summary>
        public static void Init(string propertiesFile, string runtimePlatform = Device.Android)
        {
            Device.PlatformServices = new HeadlessPlatformServices(runtimePlatform,
                System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(propertiesFile)), "IsolatedStorage"));
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new FileDeserializer(propertiesFile));

            lock (Subscriber)
            {
                Alerts.Clear();
            }
            AnswerAlert = a => false;

            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
            {
                Record(Alerts, a, $"Alert: {a.Title} | {a.Message}");
                a.SetResult(AnswerAlert(a));
            });
        }

        /// <summary>Starts the app as a platform would: its pages are rendered and appear, then OnStart.</summary>
        public static void Start(Application app)
        {
            app.DescendantAdded += (s, e) => Enable(e.Element, false);
            app.PageAppearing += (s, page) =>
            {
                // A page outside the app's logical tree (a popup parented to the app) that someone
                // else sent Appearing: render it now, and report it as the others are reported.
                if (!Hooked.TryGetValue(page, out _))
                {
                    Enable(page, true);
                    PageAppeared?.Invoke(page);
                }
            };
            app.ModalPushing += (s, e) =>
            {
                Enable(e.Modal, true);
                Hide(TopPage(app, e.Modal));
            };
            app.ModalPushed += (s, e) => Show(e.Modal);
            app.ModalPopped += (s, e) =>
            {
                Hide(e.Modal);
                Show(TopPage(app, e.Modal));
            };
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Hide(app.MainPage);
                }
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != null)
                {
                    Enable(app.MainPage, true);
                    Show(app.MainPage);
                }
            };
            if (app.MainPage != null)
            {
                Enable(app.MainPage, true);
                Show(app.MainPage);
            }
            app.SendStart();
        }

        /// <summary>Marks an element (and its tree, if asked) as rendered (Page.DisplayAlert waits until its page is)
        /// and follows its navigation and tab pages.</summary>
        static void Enable(Element root, bool withDescendants)
        {
            var all = withDescendants ? new[] { root }.Concat(root.Descendants()) : new[] { root };
            foreach (var e in all)
            {
                if (e is VisualElement ve)
                {
                    ve.IsPlatformEnabled = true;
                }
                if (e is Page page && !Hooked.TryGetValue(page, out _))
                {
                    Hooked.Add(page, null);
                    page.Appearing += (s, a) => PageAppeared?.Invoke(page);
                    if (page is NavigationPage || page is MultiPage<Page>)
                    {
                        // The shown child changes: push, pop, pop to root, tab switch.
                        page.PropertyChanging += (s, a) =>
                        {
                            if (a.PropertyName == nameof(NavigationPage.CurrentPage))
                            {
                                Hide(Child(page));
                            }
                        };
                        page.PropertyChanged += (s, a) =>
                        {
                            if (a.PropertyName == nameof(NavigationPage.CurrentPage) && IsOnScreen(page))
                            {
                                Show(Child(page));
                            }
                        };
                    }
                }
            }
        }

        /// <summary>The page shown inside a navigation or tabbed page; null for other pages.</summary>
        static Page Child(Page page) => (page as IPageContainer<Page>)?.CurrentPage;

        /// <summary>Appearing for a page, then for its shown child, recursively (Forms skips pages already shown).</summary>
        static void Show(Page page)
        {
            for (; page != null; page = Child(page))
            {
                page.SendAppearing();
            }
        }

        /// <summary>Disappearing for a page's shown child (innermost first), then for the page.</summary>
        static void Hide(Page page)
        {
            if (page == null)
            {
                return;
            }
            Hide(Child(page));
            page.SendDisappearing();
        }

        /// <summary>The top of the app's screen: the last modal, else MainPage (ignoring one page).</summary>
        static Page TopPage(Application app, Page except)
        {
            var modals = app.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)new Page[0];
            return modals.LastOrDefault(p => p != except) ?? app.MainPage;
        }

        /// <summary>True when the page is on screen: each container shows it, up to the top of the app.</summary>
        static bool IsOnScreen(Page page)
        {
            switch (page.Parent)
            {
                case Application app:
                    return TopPage(app, null) == page;
                case Page container when container is IPageContainer<Page>:
                    return Child(container) == page && IsOnScreen(container);
                case Page other:
                    return IsOnScreen(other);
                default:
                    return false;
            }
        }

        static void Record<T>(List<T> list, T item, string line)
        {
            lock (Subscriber)
            {
                list.Add(item);
            }
            AlertShown?.Invoke(line);
        }
    }
}
