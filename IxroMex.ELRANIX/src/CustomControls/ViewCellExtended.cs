using Xamarin.Forms;

namespace IxroMex.ELRANIX.CustomControls
{
    /// <summary>
    /// A view cell with its own colour for the selected row.
    /// </summary>
    public class ViewCellExtended : ViewCell
    {
        public static readonly BindableProperty SelectColorProperty =
            BindableProperty.Create(nameof(SelectColor), typeof(Color), typeof(ViewCellExtended), Color.Transparent);

        public Color SelectColor
        {
            get { return (Color)GetValue(SelectColorProperty); }
            set { SetValue(SelectColorProperty, value); }
        }
    }
}
