namespace IPatient.Models.LookUps
{
    /// <summary>
    /// A code and name pair; Description holds an icon file name where the item is shown as a
    /// tile.
    /// </summary>
    public class LookUp
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
