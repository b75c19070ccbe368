/*
 * Caches a single login result in a local SQLite table and keeps App.IsLogin in step with it.
 * AddUser deletes any earlier rows before inserting, so if calls do not overlap the table holds
 * one row. GetUser reads the first row back and rebuilds the patient list from JSON. Every method
 * catches all exceptions and returns 0 or an empty Login instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IPatient.Services.DataBase;
using Newtonsoft.Json;
using SQLite;

namespace IPatient.Services.BO
{
    public class UserService : IUserService
    {
        /// <summary>
        /// Static, so all instances share one connection, and each new instance replaces it with
        /// whatever DbClient.GetConnection returns.
        /// </summary>
        static SQLiteAsyncConnection db;
        public UserService()
        {
            db = DbClient.GetConnection();
        }

        public async Task<int> AddUser(Models.Patient.Login userTable)
        {
            try
            {
                // Clears the earlier row first; without this, repeated logins would add rows, and
                // GetUser, which reads just the first row, could return a stale one.
                if (await UserCount() > 0)
                {
                    await RemovePreviousUser();
                }
                // The patient list is stored as one JSON string column, e.g. two patients become a
                // two-element JSON array; a null list is written as the text null.
                UserTable user = new UserTable()
                {
                    AuthenticationCode = userTable.AuthenticationCode,
                    AuthenticationError = userTable.AuthenticationError,
                    IsSelfAvailble = userTable.IsSelfAvailble,
                    PatientsJson = JsonConvert.SerializeObject(userTable.Patients),
                    RequiredSelf = userTable.RequiredSelf,
                    RequiredSignUp = userTable.RequiredSignUp
                };
                int inserted = await db.InsertAsync(user);
                // The login flag is the string "True" or "False", not a bool; it is set only once
                // the row is stored.
                App.IsLogin = "True";
                return inserted;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the earlier delete, ends here with 0; if the
                // delete already ran, App.IsLogin stays "False".
                return 0;
            }
        }
        public async Task<Models.Patient.Login> GetUser()
        {
            try
            {
                // Takes the first row, which AddUser keeps as the only one.
                UserTable userTable = await db.Table<UserTable>().FirstOrDefaultAsync();
                if (userTable == null)
                {
                    App.IsLogin = "False";
                    // An empty Login has AuthenticationCode 0 and a null Patients list.
                    return new Models.Patient.Login();
                }
                App.IsLogin = "True";
                // Patients is rebuilt from the stored JSON; a stored null text gives a null list.
                return new Models.Patient.Login()
                {
                    AuthenticationCode = userTable.AuthenticationCode,
                    AuthenticationError = userTable.AuthenticationError,
                    IsSelfAvailble = userTable.IsSelfAvailble,
                    RequiredSelf = userTable.RequiredSelf,
                    RequiredSignUp = userTable.RequiredSignUp,
                    Patients = JsonConvert.DeserializeObject<List<Models.Patient.PatientInfo>>(userTable.PatientsJson)

                };
            }
            catch (Exception ex)
            {
                // Errors also return an empty Login; if the row was read, App.IsLogin was already
                // set to "True" before the JSON was parsed.
                return new Models.Patient.Login();
            }
        }
        public async Task<int> RemovePreviousUser()
        {
            try
            {
                // The flag changes to "False" before the delete, so it reads as logged out even if
                // the delete then throws.
                App.IsLogin = "False";
                // Returns the number of rows removed, which is 0 on an empty table.
                return await db.DeleteAllAsync<UserTable>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        public async Task<int> UserCount()
        {
            try
            {
                return await db.Table<UserTable>().CountAsync();
            }
            catch (Exception ex)
            {
                // An error counts as 0, so AddUser then skips the clear step and inserts directly.
                return 0;
            }
        }
    }
}
