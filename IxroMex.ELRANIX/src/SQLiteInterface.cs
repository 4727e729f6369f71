namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Gives the local database connection; each platform supplies it through DependencyService.
    /// </summary>
    public interface SQLiteInterface
    {
        SQLite.SQLiteConnection GetConnection();
    }
}
