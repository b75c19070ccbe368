/*
 * Carries a single integer Code and nothing else.
 */
namespace IPatient.Models.Auth
{
    public class ReAuthenticate
    {
        public int Code { get; set; }
    }
}
