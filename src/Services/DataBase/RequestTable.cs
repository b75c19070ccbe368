/*
 * Row shape for requests saved by RequestService. AddRequest matches rows by RequestID, not the
 * auto ID, and Type and Status hold enum names.
 */
using SQLite;
using System;

namespace IPatient.Services.DataBase
{
    [Table("RequestTable")]
    public class RequestTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public string RequestID { get; set; }
        public string PatientName { get; set; }
        public string PatientMobile { get; set; }
        public string Type { get; set; }
        public DateTime RequestDate { get; set; }
        public string Status { get; set; }        
    }
}
