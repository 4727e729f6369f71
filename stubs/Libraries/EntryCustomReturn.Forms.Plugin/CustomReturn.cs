// Stand-in for EntryCustomReturn.Forms.Plugin: sets an Entry's return key and the command it runs,
// which Xamarin.Forms 5 supports itself (Entry.ReturnType / Entry.ReturnCommand).
using System.Windows.Input;
using Xamarin.Forms;

namespace EntryCustomReturn.Forms.Plugin.Abstractions
{
    public static class CustomReturnEffect
    {
        public static void SetReturnType(BindableObject view, Xamarin.Forms.ReturnType value)
        {
            view.SetValue(Entry.ReturnTypeProperty, value);
        }

        public static void SetReturnCommand(BindableObject view, ICommand value)
        {
            view.SetValue(Entry.ReturnCommandProperty, value);
        }
    }
}

namespace EntryCustomReturn.Forms.Plugin.Android
{
    public class CustomReturnEntryRenderer
    {
        /// <summary>Keeps the renderer from being linked away on a device; nothing to do here.</summary>
        public static void Init() { }
    }
}
