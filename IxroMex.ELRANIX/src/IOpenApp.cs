namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Opens another app, or its store page when it is not installed or when this is a version
    /// update.
    /// </summary>
    public interface IOpenApp
    {
        void OpenExternalApp(bool isVersionUpdate, string url, string appurl);
    }
}
