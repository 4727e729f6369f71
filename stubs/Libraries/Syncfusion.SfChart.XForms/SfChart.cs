// Stand-in for Syncfusion.SfChart.XForms: a chart view holding its title, axes, series, behaviours,
// legend and colours. Nothing is drawn; ToString gives its data in one line, which the phone prints.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        public ChartTitle Title { get; set; }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        /// <summary>Behaviours are plain objects, so one may serve several charts.</summary>
        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();
        public ChartLegend Legend { get; set; }
        public ChartColorModel ColorModel { get; set; }

        /// <summary>"[chart Title; Label: x=y, x=y; Label: ...]".</summary>
        public override string ToString()
        {
            var parts = new List<string> { "[chart " + Title?.Text };
            foreach (var series in Series)
            {
                var points = (series.ItemsSource ?? new object[0]).Cast<object>()
                    .Select(p => p is ChartDataPoint point ? point.XValue + "=" + point.YValue.ToString(CultureInfo.InvariantCulture) : p?.ToString());
                parts.Add(series.Label + ": " + string.Join(", ", points));
            }
            return string.Join("; ", parts) + "]";
        }
    }

    public class ChartTitle
    {
        public string Text { get; set; }
    }

    public class ChartAxisTitle
    {
        public string Text { get; set; }
    }

    public abstract class ChartAxis
    {
        public ChartAxisTitle Title { get; set; }
    }

    public class CategoryAxis : ChartAxis { }

    public class NumericalAxis : ChartAxis { }

    public enum ChartColorPalette { Custom }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }
        /// <summary>The series' colours, in the order the series were added (with the Custom palette).</summary>
        public IList<Color> CustomBrushes { get; set; }
    }

    public abstract class ChartBehavior { }

    public enum ZoomMode { X }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public ZoomMode ZoomMode { get; set; }
        public bool EnableSelectionZooming { get; set; }
    }

    public class ChartLegend
    {
        public bool IsVisible { get; set; }
    }

    public class ChartDataMarker { }

    public enum DataMarkerPosition { OuterEdge }

    public abstract class ChartSeries
    {
        /// <summary>The series' points (ChartDataPoint items).</summary>
        public IEnumerable ItemsSource { get; set; }
        public string Label { get; set; }
        public bool EnableAnimation { get; set; }
        /// <summary>In seconds.</summary>
        public double AnimationDuration { get; set; }
    }

    public class ColumnSeries : ChartSeries
    {
        public ChartDataMarker DataMarker { get; set; }
        public DataMarkerPosition DataMarkerPosition { get; set; }
    }

    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        internal object XValue { get; }
        internal double YValue { get; }
    }
}
