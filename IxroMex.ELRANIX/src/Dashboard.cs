/*
 * Builds a dashboard page whose whole layout is assembled in the constructor from a list of
 * CDashboard records. Each record supplies twelve monthly values for the previous year and twelve
 * for the current year, which DataModel turns into month-labelled chart points. Three column
 * charts are built from that data and share one X-only zoom behaviour, one category axis and one
 * numerical axis. The page stacks a coloured header bar, a title row, a separator and a scroll
 * view, and lays them over a full-size background image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;
using Syncfusion.SfChart.XForms;

namespace IxroMex.ELRANIX
{
	/// <summary>
	/// Has no state besides ListDashboardObj; the data arrives only through the constructor
	/// argument.
	/// </summary>
	public class Dashboard : ContentPage
	{
		public List<CDashboard> ListDashboardObj { get; set; }

		public Dashboard (List<CDashboard> c )
		{
			
			Title = main.pageTitle;
			this.BackgroundColor = Color.White;

              // SetBackButtonTitle sets the text of the back button shown on a page pushed on top
              // of this one, not on this page itself.
              if ( Device.RuntimePlatform == "iOS")
              { NavigationPage.SetBackButtonTitle(this, "Back"); }



			Label lblBarHeader = new Label()
			{    
				FontSize = 22,            
				Text = "Dashboard",
				TextColor = Color.White,
				HeightRequest = 50,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};

			Image imgIcon  = new Image { Source = ImageSource.FromFile("dashboardlogoicon.png"), Aspect = Aspect.AspectFit };
			Image titleIcon  = new Image { Source = ImageSource.FromFile("timemgmtmenutitle4.png"), Aspect = Aspect.AspectFit };
             
			string dashboardTitle = "Manpower Headcount";

			Label lblTitle = new Label()
			{    
				FontSize = 22,            
				Text = dashboardTitle,
				TextColor = Color.Black,
				HeightRequest = 40,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			lblTitle.FontAttributes = FontAttributes.Bold;


			BoxView ViewLine  = new BoxView();
			ViewLine.HeightRequest= 1 ;
			ViewLine.WidthRequest = 360;
			ViewLine.Color =main.separatorColor;



			Grid info = new Grid()
			{
				ColumnSpacing = 0,
				RowSpacing = 0,

			};

			// With GridUnitType.Auto the row or column sizes to its content, so the 500 does not
			// fix a size.
			info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(500, GridUnitType.Auto) });
			info.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(500, GridUnitType.Auto) });


			// ZoomMode.X limits zooming to the horizontal month axis. The same instance is later
			// added to chart2 and chart3 as well.
			ChartZoomPanBehavior chartZoomPanBehavior2 = new ChartZoomPanBehavior() {};
			chartZoomPanBehavior2.ZoomMode=ZoomMode.X;


			SfChart chart = new SfChart() {HeightRequest=250,};
			chart.ChartBehaviors.Add(chartZoomPanBehavior2);

			chart.VerticalOptions = LayoutOptions.FillAndExpand;
			chart.HorizontalOptions = LayoutOptions.FillAndExpand;

			chart.Title = new ChartTitle()
			{
				Text = "Manpower Head Count"
			};

			CategoryAxis CategoryObj = new CategoryAxis()
			{
				Title = new ChartAxisTitle()
				{  
					Text = "Months"
				}
			};

			chart.PrimaryAxis = CategoryObj;

			NumericalAxis numericalAxis;
			numericalAxis = new NumericalAxis()
			{
				Title = new ChartAxisTitle()
				{
					Text = "Counts"
				}
			};
			chart.SecondaryAxis = numericalAxis;

			// With the Custom palette the series take these brushes in the order they are added,
			// so the first brush goes to the previous-year series and the second to the
			// current-year series.
			List<Color> colorList = new List<Color> 
			{
				Color.FromRgb(51, 204, 204), 
				Color.FromRgb(204, 204, 51)
			};
			// All three charts read their series from this one model built from c.
			DataModel viewModel = new DataModel(c);
			chart.ColorModel = new ChartColorModel()
			{
				Palette = ChartColorPalette.Custom,
				CustomBrushes =  colorList
			};

			// EnableSelectionZooming lets the user drag a rectangle on the chart to zoom into that
			// region.
			ChartZoomPanBehavior chartZoomPanBehavior = new ChartZoomPanBehavior() {};
			chartZoomPanBehavior.EnableSelectionZooming=true;
			chart.ChartBehaviors.Add(chartZoomPanBehavior);

			chart.Series.Add(new ColumnSeries()
			{
				ItemsSource = viewModel.prevYear,
			    Label = DateTime.Now.Year - 1+"",
				DataMarker = new ChartDataMarker(),
				DataMarkerPosition = DataMarkerPosition.OuterEdge,
				EnableAnimation = true,
				AnimationDuration = 0.8,

			});
			chart.Series.Add(new ColumnSeries()
			{
				ItemsSource = viewModel.currYear,
				Label = DateTime.Now.Year+"",
				DataMarker = new ChartDataMarker(),
				DataMarkerPosition = DataMarkerPosition.OuterEdge,
				EnableAnimation = true,
				AnimationDuration = 0.8,

			});

			info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(500, GridUnitType.Auto) });
			info.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(500, GridUnitType.Auto) });

			chartZoomPanBehavior2.ZoomMode=ZoomMode.X;

			SfChart chart2 = new SfChart() {HeightRequest=250,};
			chart2.ChartBehaviors.Add(chartZoomPanBehavior2);
			chart2.VerticalOptions = LayoutOptions.FillAndExpand;
			chart2.HorizontalOptions = LayoutOptions.FillAndExpand;
			chart2.Title = new ChartTitle()
			{
				Text = "Chart 2"
			};

			// CategoryObj is the same axis object already assigned to chart, so setting its title
			// here also changes the axis title that chart uses.
			CategoryObj.Title = new ChartAxisTitle()
			{
				Text = "Months"
			};

			chart2.PrimaryAxis = CategoryObj;

			numericalAxis.Title = new ChartAxisTitle()
			{
				Text = "Counts"
			};
			chart2.SecondaryAxis = numericalAxis;

			DataModel viewModel1 = new DataModel(c);
			chart2.Series.Add(new ColumnSeries()
			{
				ItemsSource = viewModel.prevYear,
				Label = DateTime.Now.Year-1+"",
				DataMarker = new ChartDataMarker(),
				DataMarkerPosition = DataMarkerPosition.OuterEdge,
				EnableAnimation = true,
				AnimationDuration = 0.8,

			});
			chart2.Series.Add(new ColumnSeries()
			{
				ItemsSource = viewModel.currYear,
				Label =  DateTime.Now.Year+"",
				DataMarker = new ChartDataMarker(),
				DataMarkerPosition = DataMarkerPosition.OuterEdge,
				EnableAnimation = true,
				AnimationDuration = 0.8,

			});

			info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(500, GridUnitType.Auto) });
			info.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(500, GridUnitType.Auto) });

			chartZoomPanBehavior2.ZoomMode=ZoomMode.X;

			SfChart chart3 = new SfChart() {HeightRequest=250,};
			chart3.ChartBehaviors.Add(chartZoomPanBehavior2);
			chart3.VerticalOptions = LayoutOptions.FillAndExpand;
			chart3.HorizontalOptions = LayoutOptions.FillAndExpand;
			chart3.Title = new ChartTitle()
			{
				Text = "Manpower Head Count"
			};

			CategoryObj.Title = new ChartAxisTitle()
			{
				Text = "Months"
			};

			chart3.PrimaryAxis = CategoryObj;

			numericalAxis.Title = new ChartAxisTitle()
			{
				Text = "Counts"
			};
			chart3.SecondaryAxis = numericalAxis;

			DataModel viewModel12 = new DataModel(c);
			chart3.Series.Add(new ColumnSeries()
			{
				ItemsSource = viewModel.prevYear,
				Label = DateTime.Now.Year - 1+"",
				DataMarker = new ChartDataMarker(),
				DataMarkerPosition = DataMarkerPosition.OuterEdge,
				EnableAnimation = true,
				AnimationDuration = 0.8,

			});
			chart3.Series.Add(new ColumnSeries()
			{
				ItemsSource = viewModel.currYear,
				Label = DateTime.Now.Year+"",
				DataMarker = new ChartDataMarker(),
				DataMarkerPosition = DataMarkerPosition.OuterEdge,
				EnableAnimation = true,
				AnimationDuration = 0.8,

			});


			// Only the first chart gets a legend, which lists the two series by their Label
			// values.
			chart.Legend = new ChartLegend { IsVisible = true };


			Grid infooverall = new Grid()
			{   
				
				ColumnSpacing = 0,
				RowSpacing = 0,


			};
			infooverall.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(500, GridUnitType.Auto) });
			infooverall.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(500, GridUnitType.Auto) });
			// The grid has one Auto cell, so the image fills it at its content size, cropped by
			// AspectFill.
			infooverall.Children.Add(new Image() { Source="headcount.png",Aspect=Aspect.AspectFill});

			// The header bar draws the white label on main.headerBarColor, with 10 units of left
			// padding before the icon.
			StackLayout sl1 = new StackLayout() { Orientation=StackOrientation.Horizontal};
			sl1.BackgroundColor = main.headerBarColor;
			sl1.HeightRequest = 60;
			sl1.Padding = new Thickness(10, 0, 0, 0);
			sl1.Children.Add(imgIcon);
			sl1.Children.Add(lblBarHeader);

			StackLayout sl2 = new StackLayout() { Orientation=StackOrientation.Horizontal};
			sl2.Padding = new Thickness(10, 0, 0, 0);
			sl2.Children.Add(titleIcon);


			sl2.Children.Add(lblTitle);



			StackLayout chartLayout = new StackLayout() { };
			chartLayout.VerticalOptions=LayoutOptions.FillAndExpand;
			chartLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			chartLayout.Children.Add(chart);
			chartLayout.Children.Add(chart2);
			chartLayout.Children.Add(chart3);

			// The scroll view wraps infooverall, so the headcount image can scroll when it is
			// taller than the space left below the header rows.
			ScrollView scrollView = new ScrollView() {
				Content = infooverall
			};

			// Children stack top to bottom in the order they are added: header bar, title row,
			// separator, scroll view.
			StackLayout stackLayout = new StackLayout() { };

			stackLayout.Children.Add(sl1);
			stackLayout.Children.Add(sl2);
			stackLayout.Children.Add(ViewLine);

			stackLayout.Children.Add(scrollView);

			Grid grid = new Grid() {
				ColumnSpacing = 0,
				RowSpacing = 0,
				Children ={
					stackLayout

				}
			};

			// The background image is added first and the grid second, so the grid draws on top.
			// Both are pinned at (0,0) and sized to the parent's width and height.
			RelativeLayout rel = new RelativeLayout();
			rel.Children.Add(new Image
			{
				Source = main.contentBgImage,
				Aspect = Aspect.AspectFill
			}, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

			rel.Children.Add(grid, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

		
			Content = rel;


		}
	}
	/// <summary>
	/// Converts CDashboard records into two point collections that chart series can bind to, one
	/// for each year.
	/// </summary>
	public class DataModel
	{
		/// <summary>
		/// Both collections are filled only in the constructor, one January-to-December run per
		/// input record.
		/// </summary>
		public ObservableCollection<ChartDataPoint> currYear;
		public ObservableCollection<ChartDataPoint> prevYear;
		public DataModel(List<CDashboard> c  )
		{

			currYear = new ObservableCollection<ChartDataPoint>();
			prevYear = new ObservableCollection<ChartDataPoint>();
			// Each record appends 12 more points to each collection. For two records each series
			// holds 24 points, and the month names repeat. An empty list leaves both series empty.
			foreach (var item in c) {



				// Month names come from CurrentCulture, so the category labels follow the device
				// locale.
				for (int j =1;j<=12;j++) {
					// GetMonthName takes months 1 to 12 while the array index starts at 0, so j-1
					// is the index. Each item must hold at least 12 values.
					prevYear.Add(new ChartDataPoint(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(j).ToString(),  item.prev_year[j-1]));
				}

				for (int j =1;j<=12;j++) {
					// Same mapping for curr_year, which also needs at least 12 entries; index j-1
					// maps month 1 to element 0.
					currYear.Add(new ChartDataPoint(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(j).ToString(),  item.curr_year[j-1]));
				}

			}

		}

	}

}
