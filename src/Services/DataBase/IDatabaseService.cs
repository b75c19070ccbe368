namespace IPatient.Services.DataBase
{
    /// <summary>
    /// Where the platform keeps the SQLite file; each platform implements it and registers it
    /// with DependencyService.
    /// </summary>
    public interface IDatabaseService
    {
        string GetDatabasePath();
    }
}
