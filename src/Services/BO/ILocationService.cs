/*
 * Saves a list of Location records, reads them back, counts them, and reports a nullable last
 * refresh time.
 */
using IPatient.Models.Location;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IPatient.Services.BO
{
    public interface ILocationService
    {
        Task<int> AddLocations(List<Location> locationTable);
        Task<List<Location>> GetLocations();
        Task<int> LocationsCount();
        Task<DateTime?> LastRefreshDate();
    }
}
