// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): a map with no tiles. Map keeps its pins
// and its visible region; MoveToRegion sets the region and then raises CameraChanged and CameraIdled with the
// new centre, as the real map does once a camera move ends. A MapSpan is a centre and a radius.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90d), 90d);
            Longitude = longitude < -180d || longitude > 180d
                ? ((longitude + 180d) % 360d + 360d) % 360d - 180d
                : longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        public override bool Equals(object obj) => obj is Position other && Equals(other);
        public override int GetHashCode() => (Latitude.GetHashCode() * 397) ^ Longitude.GetHashCode();
        public override string ToString() => $"{Latitude}, {Longitude}";

        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance : IEquatable<Distance>
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000d;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000d);

        public bool Equals(Distance other) => Meters.Equals(other.Meters);
        public override bool Equals(object obj) => obj is Distance other && Equals(other);
        public override int GetHashCode() => Meters.GetHashCode();
        public override string ToString() => $"{Kilometers} km";

        public static bool operator ==(Distance left, Distance right) => left.Equals(right);
        public static bool operator !=(Distance left, Distance right) => !left.Equals(right);
    }

    public sealed class MapSpan
    {
        /// <summary>
        /// Only the radius is kept, and it comes back exactly as given. Unlike the library's
        /// MapSpan, this one offers no LatitudeDegrees or LongitudeDegrees.
        /// </summary>
        readonly double _radiusKilometers;

        MapSpan(Position center, Distance radius)
        {
            Center = center;
            _radiusKilometers = radius.Kilometers;
        }

        public Position Center { get; }

        /// <summary>The radius the span was made with.</summary>
        public Distance Radius => Distance.FromKilometers(_radiusKilometers);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid,
        None
    }

    public sealed class Pin : BindableObject
    {
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), default(string));

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));

        public static readonly BindableProperty IsDraggableProperty =
            BindableProperty.Create(nameof(IsDraggable), typeof(bool), typeof(Pin), false);

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public bool IsDraggable
        {
            get => (bool)GetValue(IsDraggableProperty);
            set => SetValue(IsDraggableProperty, value);
        }

        public object Tag { get; set; }
    }

    /// <summary>
    /// Only the target is kept; the library's camera position also carries zoom, bearing and tilt.
    /// </summary>
    public sealed class CameraPosition
    {
        public CameraPosition(Position target)
        {
            Target = target;
        }

        public Position Target { get; }
    }

    public sealed class CameraUpdate
    {
        internal CameraUpdate(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public static class CameraUpdateFactory
    {
        /// <summary>
        /// zoom is ignored in this stub and the update keeps only the position, unlike the library,
        /// which moves the camera to that zoom level.
        /// </summary>
        public static CameraUpdate NewPositionZoom(Position position, double zoom) => new CameraUpdate(position);
    }

    public sealed class CameraChangedEventArgs : EventArgs
    {
        public CameraChangedEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        public CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty HasScrollEnabledProperty =
            BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

        public static readonly BindableProperty InitialCameraUpdateProperty =
            BindableProperty.Create(nameof(InitialCameraUpdate), typeof(CameraUpdate), typeof(Map), default(CameraUpdate));

        MapSpan _visibleRegion;

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool HasScrollEnabled
        {
            get => (bool)GetValue(HasScrollEnabledProperty);
            set => SetValue(HasScrollEnabledProperty, value);
        }

        /// <summary>Where the camera starts when the map is first shown (kept only; nothing is drawn).</summary>
        public CameraUpdate InitialCameraUpdate
        {
            get => (CameraUpdate)GetValue(InitialCameraUpdateProperty);
            set => SetValue(InitialCameraUpdateProperty, value);
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>The region last moved to; null until the first move.</summary>
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            private set
            {
                _visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public event EventHandler<CameraChangedEventArgs> CameraChanged;
        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            if (mapSpan == null)
            {
                throw new ArgumentNullException(nameof(mapSpan));
            }
            VisibleRegion = mapSpan;
            var camera = new CameraPosition(mapSpan.Center);
            CameraChanged?.Invoke(this, new CameraChangedEventArgs(camera));
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(camera));
        }
    }
}
