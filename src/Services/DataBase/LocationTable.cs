/*
 * Defines the columns of the sqlite-net table that LocationService fills from Location objects and
 * reads back. It has no primary key attribute, and LocationService only ever removes its rows all
 * at once. The table takes its name from the class.
 */
using System;

namespace IPatient.Services.DataBase
{
    public class LocationTable
    {
        public int SourceCode { get; set; }
        public string BusinessName { get; set; }

        public string Address1 { get; set; }
        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Address4 { get; set; }

        public string Address5 { get; set; }

        public string Sublocality { get; set; }

        public string Locality { get; set; }

        public string AdministrativeArea { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Coordinates are stored as text, exactly as they arrive on the Location object.
        /// </summary>
        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string PrimaryPhone { get; set; }

        public string AdditionalPhones { get; set; }

        public string Website { get; set; }

        public string PrimaryCategory { get; set; }

        public string AdditionalCategories { get; set; }
        public string SundayHours { get; set; }
        public string MondayHours { get; set; }
        public string TuesdayHours { get; set; }
        public string WednesdayHours { get; set; }
        public string ThursdayHours { get; set; }
        public string FridayHours { get; set; }
        public string SaturdayHours { get; set; }
        public string SpecialHours { get; set; }

        public string ProfilePhoto { get; set; }
        public string LogoPhoto { get; set; }
        public string CoverPhoto { get; set; }
        public string OtherPhotos { get; set; }
        public string PreferredPhoto { get; set; }

        public string Labels { get; set; }
        public string LocationExtensions { get; set; }

        /// <summary>
        /// Nullable, so a location can be stored with no status value.
        /// </summary>
        public bool? Status { get; set; }
        public string CityName { get; set; }
        /// <summary>
        /// AddLocations sets this to the write time. It is read back only through LastRefreshDate
        /// and is never copied into Location.
        /// </summary>
        public DateTime RefreshDate { get; set; }

        public LocationTable()
        {
        }
    }
}
