// Stand-in for the Xamarin.Forms.GoogleMaps.Bindings package (not served here): the behaviours that let a view
// model drive a Map. BindingPinsBehavior mirrors its Value collection into the map's Pins (and follows later
// changes); MoveToRegionBehavior turns MoveToRegionRequest.MoveToRegion calls into Map.MoveToRegion.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms.GoogleMaps.Bindings
{
    public abstract class BehaviorBase<T> : Behavior<T>
        where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject?.BindingContext;
        }
    }

    public sealed class BindingPinsBehavior : BehaviorBase<Map>
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value), typeof(ObservableCollection<Pin>), typeof(BindingPinsBehavior), default(ObservableCollection<Pin>),
            propertyChanged: (bindable, oldValue, newValue) =>
                ((BindingPinsBehavior)bindable).OnValueChanged((ObservableCollection<Pin>)oldValue, (ObservableCollection<Pin>)newValue));

        public ObservableCollection<Pin> Value
        {
            get => (ObservableCollection<Pin>)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            Mirror();
        }

        void OnValueChanged(ObservableCollection<Pin> oldValue, ObservableCollection<Pin> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnCollectionChanged;
            }
            Mirror();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var pins = AssociatedObject?.Pins;
            if (pins == null || !ReferenceEquals(sender, Value))
            {
                return;
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0 && e.NewStartingIndex <= pins.Count:
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        pins.Insert(e.NewStartingIndex + i, (Pin)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Pin pin in e.OldItems)
                    {
                        pins.Remove(pin);
                    }
                    break;
                default:
                    Mirror();
                    break;
            }
        }

        // Makes the map's pins the same as Value (none when Value is null).
        void Mirror()
        {
            var pins = AssociatedObject?.Pins;
            if (pins == null)
            {
                return;
            }
            pins.Clear();
            foreach (var pin in Value?.ToList() ?? Enumerable.Empty<Pin>())
            {
                pins.Add(pin);
            }
        }
    }

    public sealed class MoveToRegionBehavior : BehaviorBase<Map>
    {
        public static readonly BindableProperty RequestProperty = BindableProperty.Create(
            nameof(Request), typeof(MoveToRegionRequest), typeof(MoveToRegionBehavior), default(MoveToRegionRequest),
            propertyChanged: (bindable, oldValue, newValue) =>
                ((MoveToRegionBehavior)bindable).OnRequestChanged((MoveToRegionRequest)oldValue, (MoveToRegionRequest)newValue));

        public MoveToRegionRequest Request
        {
            get => (MoveToRegionRequest)GetValue(RequestProperty);
            set => SetValue(RequestProperty, value);
        }

        void OnRequestChanged(MoveToRegionRequest oldValue, MoveToRegionRequest newValue)
        {
            if (oldValue != null)
            {
                oldValue.MoveToRegionRequested -= OnMoveToRegionRequested;
            }
            if (newValue != null)
            {
                newValue.MoveToRegionRequested += OnMoveToRegionRequested;
            }
        }

        void OnMoveToRegionRequested(MapSpan mapSpan, bool animate)
        {
            AssociatedObject?.MoveToRegion(mapSpan, animate);
        }
    }

    public sealed class MoveToRegionRequest
    {
        internal event Action<MapSpan, bool> MoveToRegionRequested;

        /// <summary>Moves every map whose MoveToRegionBehavior holds this request.</summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            MoveToRegionRequested?.Invoke(mapSpan, animate);
        }
    }
}
