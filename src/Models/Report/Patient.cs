using System.Collections.Generic;

namespace IPatient.Models.Report
{
    /// <summary>
    /// A patient's cases as the reports call returns them.
    /// </summary>
    public class Patient
    {
        public string FirstName { get; set; }
        public List<Case> Cases { get; set; }
    }
}
