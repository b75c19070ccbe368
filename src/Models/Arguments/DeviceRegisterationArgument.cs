/*
 * Plain data record that ties a mobile number, a device and a token to a patient. It has no JSON
 * attributes, so its properties serialize under their C# names.
 */
namespace IPatient.Models.Arguments
{
    public class DeviceRegisterationArgument
    {
        public string MobileNo { get; set; }
        public string DeviceID { get; set; }
        public string TokenNumber { get; set; }
        public long PatientID { get; set; }
        public bool IsLogin { get; set; }
        public string Platform { get; set; }
    }
}
