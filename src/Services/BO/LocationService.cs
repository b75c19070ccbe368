/*
 * Caches a list of Location objects in the LocationTable SQLite table and reads it back,
 * converting field by field in both directions. AddLocations replaces the whole table in one pass
 * and stamps each row with the write time. GetLocations, LocationsCount and LastRefreshDate read
 * that state, so the refresh date reflects the latest AddLocations call. All methods use the
 * static connection set by the constructor from DbClient. Each method catches any exception and
 * returns a neutral value (0, an empty list or null) instead of throwing.
 */
using IPatient.Models.Location;
using IPatient.Services.DataBase;
using IPatient.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IPatient.Services.BO
{
    public class LocationService : ILocationService
    {
        /// <summary>
        /// Static, so all instances share it; each construction reassigns it to whatever
        /// DbClient.GetConnection returns.
        /// </summary>
        static SQLite.SQLiteAsyncConnection db;

        public LocationService()
        {
            db = DbClient.GetConnection();
        }


        /// <summary>
        /// Returns the number of rows inserted, for example 3 for a three-item list. An empty list
        /// clears the table and returns 0, and any exception also returns 0, so callers cannot tell
        /// a failure from an empty input.
        /// </summary>
        public async Task<int> AddLocations(List<Location> locationTable)
        {
            try
            {

                // Existing rows are deleted first so the table holds only the new batch, never a
                // mix of old and new entries.
                if (await LocationsCount() > 0)
                {
                    await db.DeleteAllAsync<LocationTable>();
                }

                var dbLocations = new List<LocationTable>();
                foreach (var location in locationTable)
                {
                    dbLocations.Add(new LocationTable()
                    {
                        AdditionalCategories = location.AdditionalCategories,
                        PostalCode = location.PostalCode,
                        AdditionalPhones = location.AdditionalPhones,
                        Address1 = location.Address1,
                        Address2 = location.Address2,
                        Address3 = location.Address3,
                        Address4 = location.Address4,
                        Address5 = location.Address5,
                        AdministrativeArea = location.AdministrativeArea,
                        BusinessName = location.BusinessName,
                        CityName = location.CityName,
                        Country = location.Country,
                        CoverPhoto = location.CoverPhoto,
                        FridayHours = location.FridayHours,
                        Labels = location.Labels,
                        Latitude = location.Latitude,
                        Locality = location.Locality,
                        LocationExtensions = location.LocationExtensions,
                        LogoPhoto = location.LogoPhoto,
                        Longitude = location.Longitude,
                        MondayHours = location.MondayHours,
                        OtherPhotos = location.OtherPhotos,
                        PreferredPhoto = location.PreferredPhoto,
                        PrimaryCategory = location.PrimaryCategory,
                        PrimaryPhone = location.PrimaryPhone,
                        ProfilePhoto = location.ProfilePhoto,
                        SaturdayHours = location.SaturdayHours,
                        SourceCode = location.SourceCode,
                        SpecialHours = location.SpecialHours,
                        Status = location.Status,
                        Sublocality = location.Sublocality,
                        SundayHours = location.SundayHours,
                        ThursdayHours = location.ThursdayHours,
                        TuesdayHours = location.TuesdayHours,
                        Website = location.Website,
                        WednesdayHours = location.WednesdayHours,
                        RefreshDate = DateTime.Now
                    });
                }
                // The false argument runs the inserts without wrapping them in one transaction, so
                // each row is written on its own.
                return await db.InsertAllAsync(dbLocations, false);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// Loads every row and copies each column back onto a new Location. RefreshDate is not
        /// copied, so the refresh time is only available through LastRefreshDate. Rows come back in
        /// the order the table query returns them, with no sorting.
        /// </summary>
        public async Task<List<Location>> GetLocations()
        {
            try
            {
                var locationTable = await db.Table<LocationTable>().ToListAsync();
                var dblocation = new List<Location>();
                foreach (var location in locationTable)
                {
                    var loc = new Location()
                    {
                        AdditionalCategories = location.AdditionalCategories,
                        PostalCode = location.PostalCode,
                        AdditionalPhones = location.AdditionalPhones,
                        Address1 = location.Address1,
                        Address2 = location.Address2,
                        Address3 = location.Address3,
                        Address4 = location.Address4,
                        Address5 = location.Address5,
                        AdministrativeArea = location.AdministrativeArea,
                        BusinessName = location.BusinessName,
                        CityName = location.CityName,
                        Country = location.Country,
                        CoverPhoto = location.CoverPhoto,
                        FridayHours = location.FridayHours,
                        Labels = location.Labels,
                        Latitude = location.Latitude,
                        Locality = location.Locality,
                        LocationExtensions = location.LocationExtensions,
                        LogoPhoto = location.LogoPhoto,
                        Longitude = location.Longitude,
                        MondayHours = location.MondayHours,
                        OtherPhotos = location.OtherPhotos,
                        PreferredPhoto = location.PreferredPhoto,
                        PrimaryCategory = location.PrimaryCategory,
                        PrimaryPhone = location.PrimaryPhone,
                        ProfilePhoto = location.ProfilePhoto,
                        SaturdayHours = location.SaturdayHours,
                        SourceCode = location.SourceCode,
                        SpecialHours = location.SpecialHours,
                        Status = location.Status,
                        Sublocality = location.Sublocality,
                        SundayHours = location.SundayHours,
                        ThursdayHours = location.ThursdayHours,
                        TuesdayHours = location.TuesdayHours,
                        Website = location.Website,
                        WednesdayHours = location.WednesdayHours
                    };
                    dblocation.Add(loc);
                }
                return dblocation;
            }
            catch (Exception ex)
            {
                // An exception yields an empty list, the same result as an empty table.
                return new List<Location>();
            }
        }
        public async Task<int> LocationsCount()
        {
            try
            {
                // AddLocations and LastRefreshDate also use this count to decide whether rows
                // exist; a failure counts as 0.
                return await db.Table<LocationTable>().CountAsync();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the RefreshDate of the first row returned. All rows are stamped in one
        /// AddLocations loop, so that date stands for the whole batch. Returns null when the table
        /// is empty or the read fails.
        /// </summary>
        public async Task<DateTime?> LastRefreshDate()
        {
            try
            {
                if (await LocationsCount() > 0)
                    return db.Table<LocationTable>().FirstOrDefaultAsync().Result.RefreshDate;
                else
                    return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
