namespace IPatient.Models.LookUps
{
    /// <summary>
    /// A test requested for one family member.
    /// </summary>
    public class TestLookUp : LookUp
    {
        public long PatientID { get; set; }
        public string PatientName { get; set; }
    }
}
