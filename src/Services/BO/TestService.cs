/*
 * Caches Test objects in TestTable as JSON text, one row per test, and restores them by
 * deserializing that text. AddTests rewrites the table at most once per calendar day, using the
 * RefreshDate of the first stored row to decide. TestCount and LastRefreshDate read the same
 * table. Failures are caught and turned into 0, an empty list or null.
 */
using IPatient.Models.Tests;
using IPatient.Services.DataBase;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IPatient.Services.BO
{
    public class TestService : ITestService
    {
        static SQLite.SQLiteAsyncConnection db;

        public TestService()
        {
            db = DbClient.GetConnection();
        }

        public async Task<int> AddTests(List<Test> testTable)
        {
            try
            {
                var tests = db.Table<TestTable>();
                // Example: a row stored at 23:50 yesterday and a call at 00:10 today differ by one
                // calendar day, so the table is rewritten. A row stored at 00:10 today and a call
                // at 23:50 give 0 days, and the call returns 0 without writing.
                if (await TestCount() > 0)
                {
                    var tbl = await tests.FirstOrDefaultAsync();
                    var refDate = tbl.RefreshDate;
                    var datediff = DateTime.Now.Date - refDate.Date;
                    if (datediff.Days >= 1)
                    {
                        await db.DeleteAllAsync<TestTable>();
                        var dbTests = new List<TestTable>();
                        foreach (var test in testTable)
                        {
                            // TestID and Name are copied into their own columns, while the whole
                            // Test goes into Json for GetTests to restore.
                            dbTests.Add(new TestTable()
                            {
                                TestID = test.ID,
                                Name = test.Name,
                                RefreshDate = DateTime.Now,
                                Json = Newtonsoft.Json.JsonConvert.SerializeObject(test),
                            });
                        }
                        return await db.InsertAllAsync(dbTests);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    // The table is empty here, so this delete removes nothing; the new rows are
                    // written with the same mapping as above.
                    await db.DeleteAllAsync<TestTable>();
                    var dbTests = new List<TestTable>();
                    foreach (var test in testTable)
                    {
                        dbTests.Add(new TestTable()
                        {
                            TestID = test.ID,
                            Name = test.Name,
                            RefreshDate = DateTime.Now,
                            Json = Newtonsoft.Json.JsonConvert.SerializeObject(test),
                        });
                    }
                    return await db.InsertAllAsync(dbTests);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        public async Task<List<Test>> GetTests()
        {
            try
            {
                var testTable = await db.Table<TestTable>().ToListAsync();
                var dbTest = new List<Test>();
                foreach (var test in testTable)
                {
                    // If any one row's Json cannot be deserialized, the whole call returns an
                    // empty list through the catch.
                    var json = JsonConvert.DeserializeObject<Test>(test.Json);
                    dbTest.Add(json);
                }
                return dbTest;
            }
            catch (Exception ex)
            {
                return new List<Test>();
            }
        }
        public async Task<int> TestCount()
        {
            try
            {
                return await db.Table<TestTable>().CountAsync();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<DateTime?> LastRefreshDate()
        {
            try
            {
                if(await TestCount()>0)
                    return (await db.Table<TestTable>().FirstOrDefaultAsync()).RefreshDate;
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
