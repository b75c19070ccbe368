/*
 * Row shape for user authentication results, created by DbClient. It has no key attribute and
 * keeps patients as a PatientsJson string.
 */
namespace IPatient.Services.DataBase
{
    public class UserTable 
    {
        public int AuthenticationCode { get; set; }
        public string AuthenticationError { get; set; }
        public bool RequiredSignUp { get; set; }
        public bool RequiredSelf { get; set; }
        public bool IsSelfAvailble { get; set; }
        public string PatientsJson { get; set; }
       
    }
}
