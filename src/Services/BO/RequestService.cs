/*
 * Stores Request objects in RequestTable and reads them back for the logged-in user. AddRequest
 * acts as an insert-or-update keyed on RequestID and keeps enum values as their names in text
 * columns. GetAllRequest parses those names back and filters rows by the first patient's mobile
 * number. Every method catches exceptions and returns 0 or an empty list.
 */
using IPatient.Models;
using IPatient.Models.Enums;
using IPatient.Services.DataBase;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IPatient.Services.BO
{
    public class RequestService : IRequestService
    {
        static SQLiteAsyncConnection db;
        public RequestService()
        {
            db = DbClient.GetConnection();
        }
        /// <summary>
        /// Loads the whole table and matches on RequestID, not on the auto-increment ID. A new
        /// RequestID inserts a row. An existing one has its name, mobile, status and type
        /// overwritten, while the stored RequestDate stays as first saved. Returns the affected row
        /// count, or 0 on any exception.
        /// </summary>
        public async Task<int> AddRequest(Request requestTable)
        {
            try
            {
                var reqTable = await db.Table<RequestTable>().ToListAsync();
                var row = reqTable?.FirstOrDefault(t => t.RequestID == requestTable.RequestID);

                if (row == null)
                {
                    var tblRequest = new RequestTable()
                    {
                        RequestDate = requestTable.RequestDate,
                        RequestID = requestTable.RequestID,
                        PatientMobile = requestTable.PatientMobile,
                        PatientName = requestTable.PatientName,
                        Status = requestTable.Status.ToString(),
                        Type = requestTable.Type.ToString()
                    };
                    return await db.InsertAsync(tblRequest);
                }
                else
                {
                    row.RequestID = requestTable.RequestID;
                    row.PatientName = requestTable.PatientName;
                    row.PatientMobile = requestTable.PatientMobile;
                    row.Status = requestTable.Status.ToString();
                    row.Type = requestTable.Type.ToString();
                    return await db.UpdateAsync(row);
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        public async Task<List<Request>> GetAllRequest()
        {
            try
            {
                
                var requestlist = new List<Request>();
                // With no logged-in user, nothing is read and an empty list is returned.
                if (Root.Instance.IsLogin == false)
                {
                    return requestlist;
                }
                var Datalist = await db.Table<RequestTable>().ToListAsync();
                if (Datalist == null)
                {
                    return requestlist;
                }

                foreach (var data in Datalist)
                {
                    // If a stored name does not parse, TryParse leaves the enum at its default
                    // value rather than skipping the row.
                    Enum.TryParse(data.Status, out RequestStatus reqstatus);
                    Enum.TryParse(data.Type, out RequestType reqtype);
                    // Only rows whose mobile matches the first patient of the current user are
                    // returned. If that user has no patients, family is null, the comparison
                    // throws, and the catch returns an empty list.
                    var family = Root.Instance.Currentuser.Patients.FirstOrDefault();
                    if (data.PatientMobile == family.Mobile)
                    {
                        var req = new Request()
                        {
                            RequestDate = data.RequestDate,
                            RequestID = data.RequestID,                            
                            PatientName = data.PatientName,
                            PatientMobile = data.PatientMobile,
                            Status = reqstatus,
                            Type = reqtype,
                        };
                        requestlist.Add(req);
                    }
                }
                return requestlist;
            }
            catch (Exception ex)
            {
                return new List<Request>();
            }
        }

        public async Task<int> RemoveAllRequest()
        {
            try
            {
                // Returns how many rows were deleted.
                return await db.DeleteAllAsync<RequestTable>();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public async Task<int> RequestCount()
        {
            try
            {
                return await db.Table<RequestTable>().CountAsync();
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
    }
}
