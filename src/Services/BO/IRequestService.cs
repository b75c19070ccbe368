/*
 * Adds one Request record and reads every stored one back, both asynchronously.
 */
using IPatient.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IPatient.Services.BO
{
    public interface IRequestService
    {
        Task<int> AddRequest(Request requestTable);
        Task<List<Request>> GetAllRequest();
    }
}
