// Stand-in for PCLStorage. The app only imports the namespace and calls nothing, so it holds one
// placeholder type to make the namespace exist (no FileAccess: it would clash with System.IO).
namespace PCLStorage
{
    /// <summary>Placeholder: the app never uses FileSystem.</summary>
    public static class FileSystem { }
}
