namespace IPatient.Models.LookUps
{
    /// <summary>
    /// A home-sampling slot on the chosen date. Id goes to the order's time_slot; Time is "HH:mm",
    /// so ordering the strings orders the slots.
    /// </summary>
    public class TimeSlots
    {
        public int Id { get; set; }
        public string Time { get; set; }
    }
}
