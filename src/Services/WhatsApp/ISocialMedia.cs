namespace IPatient.Services.WhatsApp
{
    /// <summary>
    /// Opens the lab's social pages; each platform implements it and registers it with
    /// DependencyService.
    /// </summary>
    public interface ISocialMedia
    {
        void OpenFacebook();
        void OpenTwitterProfile();
        void OpenInstagramProfile();
        void OpenLinkedInProfile();
        void OpenWhatsApp(string number, string message);
    }
}
