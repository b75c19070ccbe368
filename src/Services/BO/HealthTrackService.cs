/*
 * Obtains the shared SQLite connection from DbClient when constructed and keeps it in a static
 * field for the class.
 */
using IPatient.Services.DataBase;
using Xamarin.Forms;
using IPatient.Models.HealthTrack;
using SQLite;

namespace IPatient.Services.BO
{
    public class HealthTrackService: IHealthTrackService
    {
        static SQLiteAsyncConnection db;
        public HealthTrackService()
        {
            db = DbClient.GetConnection();
        }
    }
}
