// Stand-in for XLabs.Forms.Controls.CheckBox: a Forms check box under XLabs' names (Checked,
// CheckedProperty, CheckedChanged), so the phone shows and toggles it like any check box.
using System;

namespace XLabs.Forms.Controls
{
    public class CheckBox : Xamarin.Forms.CheckBox
    {
        public static readonly Xamarin.Forms.BindableProperty CheckedProperty = IsCheckedProperty;

        public CheckBox()
        {
            base.CheckedChanged += (sender, e) => CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        /// <summary>Raised when the checked state changes.</summary>
        public new event EventHandler CheckedChanged;
    }
}
