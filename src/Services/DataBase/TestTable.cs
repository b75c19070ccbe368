/*
 * Row shape for cached tests: Json holds the whole serialized Test, and RefreshDate drives the
 * once-a-day rewrite in TestService.
 */
using SQLite;
using System;

namespace IPatient.Services.DataBase
{
    [Table("TestTable")]
    public class TestTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int ID { get; set; }
        public int TestID { get; set; }
        public string Name { get; set; }
        public string Json { get; set; }
        public DateTime RefreshDate { get; set; }
    }
}
