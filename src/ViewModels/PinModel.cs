namespace IPatient.ViewModels
{
    /// <summary>
    /// A pin that the locations page keeps in its pin list.
    /// </summary>
    public class PinModel
    {
    }
}
