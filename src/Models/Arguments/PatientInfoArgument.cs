/*
 * Carries a patient ID, plus an optional family ID and relation.
 */
namespace IPatient.Models.Arguments
{
    public class PatientInfoArgument
    {
        public long ID { get; set;}
        public long? FamilyID { get; set;}
        public string FamilyRelation { get; set; }
    }
}
