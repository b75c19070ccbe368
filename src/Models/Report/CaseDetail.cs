namespace IPatient.Models.Report
{
    /// <summary>
    /// One test of a case, or its invoice when TestName is "Invoice". URL is a PDF link.
    /// </summary>
    public class CaseDetail
    {
        public long CaseID { get; set; }
        public string TestName { get; set; }
        public string TestStatusDescription { get; set; }
        public string URL { get; set; }
    }
}
