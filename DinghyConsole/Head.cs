// The phone head: what a real Android head holds (the platform's ILocalize and IFeedbackService, the
// screen width) and the app's start, on the console phone stand-in.
using System;
using System.Globalization;
using System.IO;
using ConsolePhone;
using Dinghy.Interfaces;
using Xamarin.Forms;

namespace Dinghy.Console
{
    /// <summary>The device culture is the process culture; setting it sets the process culture.</summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo culture)
        {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
        }
    }

    public class FeedbackService : IFeedbackService
    {
        public void OpenPopup() => Feedback.FeedbackPopup.Open();
    }

    public static class Head
    {
        /// <summary>Starts the phone on the calling thread and the app on it, and lets the app settle.
        /// Then drive it with Phone.Execute(...) or Phone.Run(...).</summary>
        public static App Start(TextWriter output)
        {
            Phone.Init(output);
            DependencyService.RegisterSingleton<ILocalize>(new Localize());
            if (!App.ServiceLocator.IsServiceRegistered<IFeedbackService>())
                App.ServiceLocator.RegisterService(typeof(IFeedbackService), new FeedbackService());
            App.ScreenWidth = 360;
            var api = Environment.GetEnvironmentVariable("DINGHY_API");
            if (!string.IsNullOrEmpty(api))
            {
                Helpers.Settings.DockApiBase = api;
                Helpers.Settings.MarketUserApiBase = api;
            }
            var app = new App();
            Phone.Load(app);
            return app;
        }

        public static void Main()
        {
            System.Console.OutputEncoding = System.Text.Encoding.UTF8;
            Start(System.Console.Out);
            Phone.Run(System.Console.In, System.Console.Out);
        }
    }
}
