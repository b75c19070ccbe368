/*
 * Holds one lab branch as it arrives: business name, five address lines with locality fields,
 * coordinates as text, phones, web site, categories, opening hours per weekday, photos, labels and
 * a status.
 */
namespace IPatient.Models.Location
{
    /// <summary>
    /// A lab branch. Latitude and Longitude are degree-minute-second text such as 31°31'13"N, as
    /// CallViewModel.ConvertDegreeAngleToDouble reads them; CityName groups the branches.
    /// </summary>
    public class Location
    {
        /// <summary>
        /// The only integer field; the rest, apart from Status, are strings.
        /// </summary>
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
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PrimaryPhone { get; set; }
        public string AdditionalPhones { get; set; }
        public string Website { get; set; }
        public string PrimaryCategory { get; set; }
        public string AdditionalCategories { get; set; }
        /// <summary>
        /// Opening hours are kept as free text, one field per weekday from Sunday to Saturday, with
        /// SpecialHours beside them.
        /// </summary>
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
        /// Nullable, so a branch can be true, false or carry no status at all.
        /// </summary>
        public bool? Status { get; set; }
        public string CityName { get; set; }
    }
}
