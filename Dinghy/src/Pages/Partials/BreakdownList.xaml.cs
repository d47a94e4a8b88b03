/*
 * Loads a household's cost breakdown for the week or month around a date and shows it as a list of
 * category rows. The constructor picks the week or month request. The request runs asynchronously
 * and passes its response to CreateGridAndAddToView. On success, categories are sorted by share
 * and their percentages go through PercentRounder. They are then laid out in a grid that is added
 * to the Breakdown container. On failure, ErrorMessage is set. IsRequesting and ErrorMessage raise
 * change notifications for bindings on this instance.
 */
using System;
using System.Linq;
using Dinghy.Common;
using Dinghy.Enums;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Dinghy.Models.DataStatus;

namespace Dinghy.Pages.Partials
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BreakdownList
	{
		private readonly DockProvider _dock;
		private bool _isRequesting;
		public bool IsError;
		private string _errorMessage;

		public bool IsRequesting
		{
			set
			{
				_isRequesting = value;
				OnPropertyChanged();
			}
			get => _isRequesting;
		}

		public string ErrorMessage
		{
			set
			{
				// Setting ErrorMessage also sets IsError, but IsError is a plain field and raises
				// no notification of its own.
				IsError = true;
				_errorMessage = value;
				OnPropertyChanged();
			}
			get => _errorMessage;
		}

		public string Usage { set; get; }


		public BreakdownList(DateTime date, BreakDownRanges range)
		{

			_dock = new DockProvider();
			InitializeComponent();
			// The binding context is set before a request starts, so the first IsRequesting change
			// reaches the view.
			BindingContext = this;

			IsError = false;
			if (range == BreakDownRanges.Week)
			{
				GetBreakdownWeek(date);
			}
			else
			{
				GetBreakdownMonth(date);
			}
		}

		/// <summary>
		/// Being async void lets the constructor start the request without awaiting it, and the
		/// grid is built whenever the response arrives.
		/// </summary>
		private async void GetBreakdownWeek(DateTime date)
		{
			IsRequesting = true;
			    
		    var response = await _dock.GetBreakdownWeek(MarketUserProvider.Customer.HouseholdId, "cost", date.Year, date.Month,
		        date.Day, true);
		    
		    CreateGridAndAddToView(response);
		}
		
		private async void GetBreakdownMonth(DateTime date)
		{
			IsRequesting = true;
            
		    var response = await _dock.GetBreakdownMonth(MarketUserProvider.Customer.HouseholdId, "cost", date.Year, date.Month, true);
		    CreateGridAndAddToView(response);
		}

		private void CreateGridAndAddToView(Response<Models.Breakdown> breakdown)
		{
			if (breakdown.IsSuccessful)
			{
				var length = breakdown.Data.Values.Count;
			    var categories = breakdown.Data.Values;
				// Largest share first; the "other" category is still moved to the end later.
				var sortedCollection = categories.OrderByDescending(x => x.PercentOfTotalUsage);
				IsRequesting = false;
				var grid = CreateGrid(length);
				AddElementsToView(sortedCollection, grid);
			}
			else
			{
				IsError = true;
				// The number shown before the message is the hash code of the HTTP status, so the
				// message tells failure kinds apart.
				ErrorMessage = breakdown.StatusCode.GetHashCode() + ": " + AppResources.BreakdownError;
				IsRequesting = false;
			}
		}

		private void AddElementsToView(IOrderedEnumerable<EnergyCategory> categories, Grid grid)
		{
			// add the top separator line
			var line = new BoxView
			{
				BackgroundColor = Color.White,
				HeightRequest = 1,
				Opacity = 0.6,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			grid.Children.Add(line, 0, 0);

			// Row 0 holds the top line, each category takes an odd row, and its separator takes
			// the next row. With three categories, rows 1, 3 and 5 hold categories and rows 2, 4
			// and 6 hold lines.
			var index = 1;
			var categoriesPercentage = PercentRounder.Compute(categories);
			foreach (var category in categoriesPercentage)
			{
				if (category.Category != "other")
				{
					AddElementToView(category, grid, index);
					index = index + 2;
				}
			}
			
			// add the other
			var other = categoriesPercentage.First(x => x.Category == "other");
			// First throws InvalidOperationException if no category is named "other".
			AddElementToView(other, grid, index);

			Breakdown.Children.Add(grid);
		}

		private void AddElementToView(EnergyCategory category, Grid grid, int index)
		{
			// A category with a null name gets no row, so the two rows reserved for it stay empty.
			if (category.Category != null)
			{
				var iconName = EnergyCategoryHelper.GetIcon(category.Category);
				var stack = new StackLayout
				{
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(20, 0, 20, 0)
				};

			    var breakdownElement = new BreakdownElement(category.Category, iconName, category.PercentOfTotalUsage, category.Usage);
				stack.Children.Add(breakdownElement);

				grid.Children.Add(stack, 0, index);

				var line = new BoxView
				{
					BackgroundColor = Color.White,
					Opacity = 0.6,
					HeightRequest = 1,
					VerticalOptions = LayoutOptions.End,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				grid.Children.Add(line, 0, index + 1);
			}
		}

		/// <summary>
		/// Builds one 1-unit top row, then a 68-unit row and a 1-unit row per category, then one
		/// extra 1-unit row. For length 3 that is 1 + 6 + 1 = 8 rows.
		/// </summary>
		private Grid CreateGrid(int length)
		{
			var grid = new Grid();

			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
			for (var i = 0; i < length; i++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(68) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
			}

			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1) });
			return grid;
		}
	}
}
