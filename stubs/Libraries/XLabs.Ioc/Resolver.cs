// Stand-in for XLabs.Ioc. The app only imports the namespace and calls nothing, so it holds one
// placeholder type to make the namespace exist.
namespace XLabs.Ioc
{
    /// <summary>Placeholder: the app never uses the resolver.</summary>
    public static class Resolver { }
}
