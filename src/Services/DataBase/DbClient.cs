using IPatient.Services.Common;
using IPatient.Services.DataBase;
using SQLite;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IPatient.Services.DataBase
{
    /// <summary>
    /// Opens one shared connection for every service, creating all tables the first time it is
    /// asked for.
    /// </summary>
    public static class DbClient
    {
        static SQLiteAsyncConnection db;
        public static SQLiteAsyncConnection GetConnection()
        {
            try
            {
                if (db == null)
                {
                    // The second argument stores DateTime values as ticks, which the refresh dates
                    // rely on.
                    db = new SQLiteAsyncConnection(DependencyService.Get<IDatabaseService>().GetDatabasePath(), true);
                    // Table creation is not awaited, so a query made right after the first call
                    // may run before its table exists.
                    db.CreateTableAsync<TestTable>();
                    db.CreateTableAsync<UserTable>();
                    db.CreateTableAsync<LocationTable>();
                    db.CreateTableAsync<NotificationTable>();
                    db.CreateTableAsync<RequestTable>();

                    db.CreateTableAsync<TrackBPTable>();
                    db.CreateTableAsync<TrackMedicinesTable>();
                    db.CreateTableAsync<TrackSugarTable>();
                    db.CreateTableAsync<TrackWeightTable>();
                }
                return db;
            }
            catch (Exception ex)
            {
                // Any failure gives back null, so callers must cope with having no connection.
                return null;
            }
        }
    }
}
