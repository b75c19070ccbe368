/*
 * Declares the async operations for storing, reading, clearing and counting the cached login.
 */
using System.Threading.Tasks;

namespace IPatient.Services.BO
{
    public interface IUserService
    {
        Task<int> AddUser(Models.Patient.Login userTable);
        Task<Models.Patient.Login> GetUser();
        Task<int> RemovePreviousUser();
        Task<int> UserCount();
    }
}
