/*
 * Carries a login result: an authentication code and error text, three sign-up flags and the
 * patient list, which UserService stores and rebuilds.
 */
using IPatient.Models.Patient;
using System.Collections.Generic;

namespace IPatient.Models.Patient
{
    public class Login
    {
        public int AuthenticationCode { get; set; }
        public string AuthenticationError { get; set; }
        public bool RequiredSignUp { get; set; }
        public bool RequiredSelf { get; set; }
        public bool IsSelfAvailble { get; set; }
        public List<PatientInfo> Patients { get; set; }
    }
}
