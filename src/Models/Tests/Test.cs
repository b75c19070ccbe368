/*
 * Describes one orderable test with its code, names, categories, rates, specimen and report
 * timing, and the tests it includes; Cart pairs one of these with a Family.
 */
using IPatient.Models.LookUps;
using System;
using System.Collections.Generic;

namespace IPatient.Models.Tests
{
    public class Test
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<LookUp> Categories { get; set; }
        /// <summary>
        /// A plain int, not Enums.TestType; casting maps 0 to SingleTest up through 3 to Package.
        /// </summary>
        public int Type { get; set; }
        public string Synonyms { get; set; }
        public string TypeTranslation { get; set; }
        public string TestDays { get; set; }
        public string TestDate { get; set; }
        /// <summary>
        /// Rate is a decimal while PreviousRate and Discount are strings, so any arithmetic across
        /// them needs parsing first.
        /// </summary>
        public decimal Rate { get; set; }
        public string PreviousRate { get; set; }
        public string Discount { get; set; }
        public string Specimen { get; set; }
        public string SpecimenDescription { get; set; }
        public string ReportDays { get; set; }
        public int? ReportTime { get; set; }
        public string ReportDate { get; set; }
        public int Gender { get; set; }
        public string GenderTranslation { get; set; }
        public List<LookUp> IncludedTests { get; set; }
        public bool HasChilds { get; set; }
        public int Count { get; set; }
        public bool IsFasting { get; set; }
    }
}
