using Xamarin.Forms;

namespace IxroMex.ELRANIX.CustomControls
{
    /// <summary>
    /// A list view whose scrolling can be turned off, for lists short enough to show whole.
    /// </summary>
    public class ListViewExtended : ListView
    {
        public static readonly BindableProperty IsScrollableProperty =
            BindableProperty.Create(nameof(IsScrollable), typeof(bool), typeof(ListViewExtended), true);

        public bool IsScrollable
        {
            get { return (bool)GetValue(IsScrollableProperty); }
            set { SetValue(IsScrollableProperty, value); }
        }
    }
}
