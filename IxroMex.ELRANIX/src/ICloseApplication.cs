namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Ends the app; the platform supplies it through DependencyService.
    /// </summary>
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
