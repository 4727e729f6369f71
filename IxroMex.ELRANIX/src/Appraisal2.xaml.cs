                            
/*
 * Master-detail page whose content comes entirely from its XAML markup.
 */
using ScnSideMenu;

using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    public partial class Appraisal2 : MasterDetailPage
    {
        public Appraisal2()
        {
            InitializeComponent();
        }
    }
}
