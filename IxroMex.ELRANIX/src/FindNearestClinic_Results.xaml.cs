/*
 * Xamarin.Forms page that only loads its layout from the paired XAML.
 */
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace IxroMex.ELRANIX
{
	public partial class FindNearestClinic_Results : ContentPage
	{

		public FindNearestClinic_Results ()
		{
			InitializeComponent();
		}
	}
}
