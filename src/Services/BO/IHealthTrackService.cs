/*
 * Declares no members, so any class can implement it as is.
 */
namespace IPatient.Services.BO
{
    public interface IHealthTrackService
    {
    }
}
