/*
 * Shows the news page, bound to itself, with the navigation bar hidden, and reports analytics: a
 * page view each time it appears and scroll-depth events as the user scrolls. A tap on the
 * messages button pushes the full message list.
 */
using System;
using Dinghy.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.News
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainNewsPage : BaseContentPage
	{
		/// <summary>
		/// Each flag latches when its threshold is first passed, so each depth event is sent at
		/// most once per page instance.
		/// </summary>
		bool scrollTwentyFive = false;
		bool scrollFifty = false;
		bool scrollSeventyFive = false;

		string _titleTextOne;
		public string TitleTextOne
		{
			get => _titleTextOne;
			set
			{
				_titleTextOne = value;
				OnPropertyChanged();
			}
		}

		string _titleTextTwo;
		public string TitleTextTwo
		{
			get => _titleTextTwo;
			set
			{
				_titleTextTwo = value;
				OnPropertyChanged();
			}
		}

		public MainNewsPage()
		{
			InitializeComponent();
			BindingContext = this;

			NavigationPage.SetHasNavigationBar(this, false);
			Title = AppResources.News;

			NewsScrollView.Scrolled += (sender, e) =>
			{
				// Depth is ScrollY over the scrollable range; with content 2000, view 800 and
				// ScrollY 400, 400/1200 ≈ 0.33 passes only the 25% check. One fast scroll can pass
				// several checks in one event.
				if (e.ScrollY/(NewsScrollView.ContentSize.Height-NewsScrollView.Height)>0.25 && !scrollTwentyFive)
				{
					scrollTwentyFive = true;
					GASCall.Track_App_Event(GAEventCategory.Scroll, Title, "25%");
				}

				if (e.ScrollY/(NewsScrollView.ContentSize.Height-NewsScrollView.Height)>0.5 && !scrollFifty)
				{
					scrollFifty = true;
					GASCall.Track_App_Event(GAEventCategory.Scroll, Title, "50%");
				}

				if (e.ScrollY/(NewsScrollView.ContentSize.Height-NewsScrollView.Height)>0.75 && !scrollSeventyFive)
				{
					scrollSeventyFive = true;
					GASCall.Track_App_Event(GAEventCategory.Scroll, Title, "75%");
				}
			};
		}

		protected override void OnAppearing()
		{
			// Runs on every appearance, so returning from the message list counts again.
			GASCall.Track_App_Page(Title);
		}

		async void AlleMeldingerClicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new AllMessages());
		}
	}
}
