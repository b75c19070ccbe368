namespace IPatient.Models.Navigation
{
    /// <summary>
    /// Navigation data that selects a tab of the main page by its index.
    /// </summary>
    public class TabParameter
    {
        public int TabIndex { get; set; }
    }
}
