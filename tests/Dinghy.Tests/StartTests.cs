/*
 * Starts the app with no account, checks that the navigation root is the sign-in page and that its
 * login button is control [1], then quits.
 */
using ConsolePhone;
using Dinghy.Pages;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class StartTests
    {
        public StartTests(ServerFixture server)
        {
        }

        [Fact]
        public void FirstStartShowsTheSignInPage()
        {
            var screen = AppDriver.Start(null);
            Assert.IsType<SignInPage>(((NavigationPage)Application.Current.MainPage).RootPage);
            Assert.Contains("[1] button: Logg inn", screen);
            Phone.Quit();
        }
    }
}
