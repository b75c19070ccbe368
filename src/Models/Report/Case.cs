using System;
using System.Collections.Generic;

namespace IPatient.Models.Report
{
    /// <summary>
    /// One visit to the lab. URL is the whole report (a PDF); when it is blank, URLStatus says why.
    /// </summary>
    public class Case
    {
        public long ID { get; set; }
        public string CaseNumber { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string URL { get; set; }
        public string URLStatus { get; set; }
        public List<CaseDetail> CaseDetails { get; set; }
    }
}
