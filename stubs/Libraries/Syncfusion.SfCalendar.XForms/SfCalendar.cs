// Stand-in for Syncfusion.SfCalendar.XForms (the old API's names: `appointments`, `FirstDayofWeek`): a month
// calendar of plain Forms views, a header with the shown month and < > buttons, then one line per event.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// Unlike Syncfusion's SfCalendar, no grid of days is drawn and no day can be tapped or
    /// selected, so this calendar never raises OnInlineLoaded and never creates the tapped,
    /// selection or inline-toggle argument types.
    /// </summary>
    public enum ViewMode { MonthView }

    public enum TransitionMode { Float }

    public class MonthLabelSettings
    {
        public string DateFormat { get; set; }
        public string DayFormat { get; set; }
        public double DateLabelSize { get; set; }
        public double DayLabelSize { get; set; }
    }

    public class MonthViewSettings
    {
        public Color TodayTextColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public Color InlineBackgroundColor { get; set; }
        public Color WeekDayBackgroundColor { get; set; }
        public MonthLabelSettings MonthLabelSettings { get; set; }
    }

    /// <summary>An event shown on the days from StartTime to EndTime, both included.</summary>
    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public bool IsAllDay { get; set; }
        public Color Color { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent> { }

    public class MonthChangedEventArgs : EventArgs
    {
        internal MonthChangedEventArgs(SfCalendar calendar, DateTime current, DateTime previous)
        {
            Calendar = calendar;
            args = new Values { CurrentValue = current, PreviousValue = previous };
        }

        public SfCalendar Calendar { get; }
        public Values args { get; }

        public sealed class Values
        {
            /// <summary>A date in the month now shown.</summary>
            public DateTime CurrentValue { get; internal set; }
            /// <summary>A date in the month shown before.</summary>
            public DateTime PreviousValue { get; internal set; }
        }
    }

    /// <summary>iOS only: the events of a tapped day, and the view to show for them.</summary>
    public class InlineEventArgs : EventArgs
    {
        public CalendarEventCollection appointments { get; internal set; } = new CalendarEventCollection();
        public View View { get; set; }
    }

    public class CalendarTappedEventArgs : EventArgs
    {
        public SfCalendar Calendar { get; internal set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SfCalendar Calendar { get; internal set; }
    }

    public class InlineToggledEventArgs : EventArgs
    {
        public CalendarEventCollection selectedAppointment { get; internal set; } = new CalendarEventCollection();
    }

    public class SfCalendar : StackLayout
    {
        readonly StackLayout header, eventList;
        readonly Button previousButton, nextButton;
        readonly Label monthLabel;
        DateTime shownMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        CalendarEventCollection dataSource;
        MonthViewSettings monthViewSettings;
        bool showNavigationButtons;
        double headerHeight;

        public SfCalendar()
        {
            Spacing = 0;
            previousButton = new Button { Text = "<", IsVisible = false };
            nextButton = new Button { Text = ">", IsVisible = false };
            previousButton.Clicked += (sender, e) => MoveMonth(-1);
            nextButton.Clicked += (sender, e) => MoveMonth(1);
            monthLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
            header = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { previousButton, monthLabel, nextButton } };
            eventList = new StackLayout { Spacing = 0 };
            Children.Add(header);
            Children.Add(eventList);
            ShowMonth();
        }

        /// <summary>Raised after a navigation button has moved the calendar to another month.</summary>
        public event EventHandler<MonthChangedEventArgs> MonthChanged;
        /// <summary>iOS only; the Android calendar lists the events itself.</summary>
        public event EventHandler<InlineEventArgs> OnInlineLoaded;

        /// <summary>
        /// ViewMode, TransitionMode, FirstDayofWeek and ShowInlineEvents are only stored and
        /// nothing here reads them, whereas the Syncfusion control changes its layout, month
        /// animation, first weekday column and inline event display by them.
        /// </summary>
        public ViewMode ViewMode { get; set; }
        public TransitionMode TransitionMode { get; set; }
        public int FirstDayofWeek { get; set; }
        public bool ShowInlineEvents { get; set; }

        public bool ShowNavigationButtons
        {
            get => showNavigationButtons;
            set
            {
                showNavigationButtons = value;
                previousButton.IsVisible = nextButton.IsVisible = value;
            }
        }

        public double HeaderHeight
        {
            get => headerHeight;
            set
            {
                headerHeight = value;
                header.HeightRequest = value;
            }
        }

        public MonthViewSettings MonthViewSettings
        {
            get => monthViewSettings;
            set
            {
                // Only the header, header text, event list and overall background colours are
                // applied, and only when a settings object is assigned; TodayTextColor,
                // WeekDayBackgroundColor and MonthLabelSettings are ignored, unlike Syncfusion,
                // which styles the day cells with them.
                monthViewSettings = value;
                if (value == null) return;
                header.BackgroundColor = value.HeaderBackgroundColor;
                monthLabel.TextColor = previousButton.TextColor = nextButton.TextColor = value.HeaderTextColor;
                eventList.BackgroundColor = value.InlineBackgroundColor;
                BackgroundColor = value.BackgroundColor;
            }
        }

        /// <summary>The events; the list is redrawn whenever this is set (also to the same collection) or the collection changes.</summary>
        public CalendarEventCollection DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource != null) dataSource.CollectionChanged -= DataSourceChanged;
                dataSource = value;
                if (dataSource != null) dataSource.CollectionChanged += DataSourceChanged;
                ShowEvents();
            }
        }

        void DataSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowEvents();

        void MoveMonth(int months)
        {
            var previous = shownMonth;
            shownMonth = shownMonth.AddMonths(months);
            ShowMonth();
            MonthChanged?.Invoke(this, new MonthChangedEventArgs(this, shownMonth, previous));
        }

        void ShowMonth()
        {
            monthLabel.Text = shownMonth.ToString("MMMM yyyy", CultureInfo.InvariantCulture);
            ShowEvents();
        }

        /// <summary>One label per event that covers a day of the shown month: "dd/MM[-dd/MM] Subject", in the event's colour.</summary>
        void ShowEvents()
        {
            eventList.Children.Clear();
            if (dataSource == null) return;
            var monthEnd = shownMonth.AddMonths(1).AddDays(-1);
            foreach (var e in dataSource.OrderBy(ev => ev.StartTime).ToList())
            {
                var start = e.StartTime.Date;
                var end = e.EndTime.Date < start ? start : e.EndTime.Date;
                if (start > monthEnd || end < shownMonth) continue;
                var days = start.ToString("dd/MM", CultureInfo.InvariantCulture) + (end == start ? "" : "-" + end.ToString("dd/MM", CultureInfo.InvariantCulture));
                var label = new Label { Text = days + " " + e.Subject };
                if (e.Color != Color.Default) label.TextColor = e.Color;
                eventList.Children.Add(label);
            }
        }
    }
}
