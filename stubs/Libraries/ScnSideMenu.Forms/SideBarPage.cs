// Stand-in for ScnSideMenu.Forms: a page with a left side panel over its content. Nothing slides; while
// the panel is shown the page's own content is hidden, so the phone shows the panel's menu instead.
using Xamarin.Forms;
using ScnPage.Plugin.Forms;

namespace ScnSideMenu.Forms
{
    /// <summary>The panels a page has; all but psNone and psRight mean a left panel.</summary>
    public enum PanelSetEnum
    {
        psNone, psLeft, psRight, psLeftRight,
    }

    /// <summary>A side panel; the app sets its Content to its menu.</summary>
    public class SideBarPanel : ContentView { }

    public class SideBarPage : BaseContentPage
    {
        public SideBarPage(PanelSetEnum panelSet)
        {
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Content = grid;
            grid.Children.Add(ContentLayout);
            if (panelSet != PanelSetEnum.psNone && panelSet != PanelSetEnum.psRight)
            {
                LeftPanel = new SideBarPanel { IsVisible = false };
                grid.Children.Add(LeftPanel);
            }
        }

        /// <summary>The left panel, or null when the page has none.</summary>
        public SideBarPanel LeftPanel { get; }

        /// <summary>Width of the screen edge where a swipe opens the panel.</summary>
        public int LeftSwipeSize { get; set; }
        /// <summary>Margins left uncovered around the open panel.</summary>
        public Thickness TransparentSize { get; set; }
        /// <summary>Length of the panel's slide, in milliseconds.</summary>
        public uint SpeedAnimatePanel { get; set; }

        public bool IsShowLeftPanel
        {
            get => LeftPanel != null && LeftPanel.IsVisible;
            set
            {
                if (LeftPanel == null) return;
                LeftPanel.IsVisible = value;
                ContentLayout.IsVisible = !value;
            }
        }

        public void ClosePanel()
        {
            IsShowLeftPanel = false;
        }

        /// <summary>The back button closes an open panel before it leaves the page.</summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsShowLeftPanel)
            {
                ClosePanel();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
