/*
 * Holds one result line of a report: codes, names, the result text and unit, reference and
 * critical bounds as strings, and an optional numeric FromValue and ToValue range.
 */
using System;

namespace IPatient.Models.Report
{
    public class TestResult
    {
        public Int64 ID { get; set; }
        public Int64 CaseDetailID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Result { get; set; }
        public string TextValue { get; set; }
        public string Unit { get; set; }
        public string NormalValue { get; set; }
        public string CutOffValue { get; set; }
        /// <summary>
        /// Both critical bounds are strings, so any numeric check against Result has to parse both
        /// sides first.
        /// </summary>
        public string CriticalValueLowerBound { get; set; }
        public string CriticalValueUpperBound { get; set; }
        /// <summary>
        /// Nullable, so null, true and false are three distinct states.
        /// </summary>
        public bool? CalculatedValue { get; set; }
        public string CalculatedValueFormula { get; set; }
        public decimal? FromValue { get; set; }
        public decimal? ToValue { get; set; }
        public string Format { get; set; }
        public string ValueFormat { get; set; }
        public string Remarks { get; set; }
        public string Comments { get; set; }
        public string ReportName { get; set; }
    }
}
