// Stand-in for Syncfusion.SfRotator.XForms (Syncfusion Essential Studio for Xamarin.Forms): the banner rotator.
// With no renderer it shows every item at once: one view per item of ItemsSource, created from ItemTemplate with
// the item as its BindingContext, stacked in a StackLayout and rebuilt when ItemsSource or ItemTemplate changes.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    public enum NavigationDirection
    {
        Horizontal,
        Vertical
    }

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator),
                propertyChanged: (b, o, n) => ((SfRotator)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator),
                propertyChanged: (b, o, n) => ((SfRotator)b).Rebuild());

        readonly StackLayout items = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SfRotator()
        {
            Content = items;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Stored only, like the other settings below: nothing rotates here, whereas the control
        /// moves to the next item after NavigationDelay milliseconds when autoplay is on.
        /// </summary>
        public bool EnableAutoPlay { get; set; }

        public bool EnableLooping { get; set; }

        public bool EnableSwiping { get; set; } = true;

        public int NavigationDelay { get; set; } = 2000;

        public NavigationDirection NavigationDirection
        {
            get => items.Orientation == StackOrientation.Horizontal ? NavigationDirection.Horizontal : NavigationDirection.Vertical;
            set => items.Orientation = value == NavigationDirection.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
            {
                oldObservable.CollectionChanged -= OnCollectionChanged;
            }
            if (newItems is INotifyCollectionChanged newObservable)
            {
                newObservable.CollectionChanged += OnCollectionChanged;
            }
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        void Rebuild()
        {
            items.Children.Clear();
            var template = ItemTemplate;
            if (ItemsSource == null || template == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                var selected = template is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : template;
                var content = selected.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                if (view == null)
                {
                    continue;
                }
                view.BindingContext = item;
                items.Children.Add(view);
            }
        }
    }
}
