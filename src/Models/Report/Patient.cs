namespace IPatient.Models.Report
{
    /// <summary>
    /// Internal, unlike the public report models beside it.
    /// </summary>
    class Patient
    {
    }
}
