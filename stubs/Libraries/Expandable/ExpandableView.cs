// Stand-in for the ExpandableView plugin (namespace Expandable): a stack that shows its primary
// view and, when expanded, a secondary view made once from its template; a tap toggles it.
using System;
using Xamarin.Forms;

namespace Expandable
{
    public enum ExpandStatus { Collapsed, Expanding, Expanded, Collapsing }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(ExpandStatus status) { Status = status; }
        public ExpandStatus Status { get; }
    }

    public class ExpandableView : StackLayout
    {
        readonly TapGestureRecognizer tap = new TapGestureRecognizer();
        View primaryView, touchHandlerView, tapTarget, secondaryView;
        DataTemplate secondaryViewTemplate;
        bool isExpanded;

        public ExpandableView()
        {
            Spacing = 0;
            tap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>The view always shown, at the top.</summary>
        public View PrimaryView
        {
            get => primaryView;
            set
            {
                if (primaryView != null) Children.Remove(primaryView);
                primaryView = value;
                if (value != null) Children.Insert(0, value);
                UpdateTapTarget();
            }
        }

        /// <summary>The view whose tap toggles the secondary view; the primary view when not set.</summary>
        public View TouchHandlerView
        {
            get => touchHandlerView;
            set
            {
                touchHandlerView = value;
                UpdateTapTarget();
            }
        }

        public DataTemplate SecondaryViewTemplate
        {
            get => secondaryViewTemplate;
            set
            {
                secondaryViewTemplate = value;
                if (secondaryView != null) Children.Remove(secondaryView);
                secondaryView = null;
                if (isExpanded) ShowSecondaryView(true);
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (value == isExpanded) return;
                isExpanded = value;
                // No animation runs here: Expanding and Expanded (or Collapsing and Collapsed) are
                // raised back to back in one call, where the plugin animates the height between
                // them.
                StatusChanged?.Invoke(this, new StatusChangedEventArgs(value ? ExpandStatus.Expanding : ExpandStatus.Collapsing));
                ShowSecondaryView(value);
                StatusChanged?.Invoke(this, new StatusChangedEventArgs(value ? ExpandStatus.Expanded : ExpandStatus.Collapsed));
            }
        }

        void ShowSecondaryView(bool show)
        {
            if (show && secondaryView == null && secondaryViewTemplate != null)
            {
                var content = secondaryViewTemplate.CreateContent();
                secondaryView = content as View ?? (content as ViewCell)?.View;
                if (secondaryView != null) Children.Add(secondaryView);
            }
            if (secondaryView != null) secondaryView.IsVisible = show;
        }

        void UpdateTapTarget()
        {
            var target = touchHandlerView ?? primaryView;
            if (target == tapTarget) return;
            tapTarget?.GestureRecognizers.Remove(tap);
            tapTarget = target;
            tapTarget?.GestureRecognizers.Add(tap);
        }
    }
}
