/*
 * Saves a list of Test records, reads them back, counts them, and reports a nullable last refresh
 * time.
 */
using IPatient.Models.Tests;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IPatient.Services.BO
{
    public interface ITestService
    {
        Task<int> AddTests(List<Test> testTable);
        Task<List<Test>> GetTests();
        Task<int> TestCount();
        Task<DateTime?> LastRefreshDate();
    }
}
