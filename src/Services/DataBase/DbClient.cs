/*
 * Lazily opens one SQLite connection on the first call and returns that same instance on every
 * later call; the services in this program keep it in static fields. The database path comes from
 * the platform's IDatabaseService implementation, resolved through Xamarin.Forms
 * DependencyService.
 */
using IPatient.Services.Common;
using IPatient.Services.DataBase;
using SQLite;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IPatient.Services.DataBase
{
    public static class DbClient
    {
        static SQLiteAsyncConnection db;
        public static SQLiteAsyncConnection GetConnection()
        {
            try
            {
                if (db == null)
                {
                    // The true argument makes sqlite-net store DateTime values as ticks.
                    db = new SQLiteAsyncConnection(DependencyService.Get<IDatabaseService>().GetDatabasePath(), true);
                    // Each table is created before the connection is handed out, so a query made
                    // right after the first call finds its table.
                    db.CreateTableAsync<TestTable>().Wait();
                    db.CreateTableAsync<UserTable>().Wait();
                    db.CreateTableAsync<LocationTable>().Wait();
                    db.CreateTableAsync<NotificationTable>().Wait();
                    db.CreateTableAsync<RequestTable>().Wait();

                    db.CreateTableAsync<TrackBPTable>().Wait();
                    db.CreateTableAsync<TrackMedicinesTable>().Wait();
                    db.CreateTableAsync<TrackSugarTable>().Wait();
                    db.CreateTableAsync<TrackWeightTable>().Wait();
                }
                return db;
            }
            catch (Exception ex)
            {
                // Any exception while opening returns null to the caller.
                return null;
            }
        }
    }
}
