// Stand-in for the ExpandableView plugin's abstractions namespace. The app only imports it (the
// control itself is Expandable.ExpandableView), so it holds one placeholder type to make it exist.
namespace ExpandableView.Forms.Plugin.Abstractions
{
    /// <summary>Placeholder: the app never uses IExpandableView.</summary>
    public interface IExpandableView { }
}
