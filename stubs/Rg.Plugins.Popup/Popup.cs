// Stand-in for Rg.Plugins.Popup: PopupPage, ScaleAnimation and a popup stack (PopupNavigation); push
// sends Appearing, pop Disappearing. Animations are kept as settings only; nothing is drawn.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; } = new ScaleAnimation();
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly List<PopupPage> Stack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack => Stack;

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            // A page that is already on the stack is added a second time here, whereas the library
            // refuses to push it again.
            Stack.Add(page);
            if (page.Parent == null && Application.Current != null)
                page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public static Task PopAsync(bool animate = true)
        {
            // An empty stack makes pop do nothing here, whereas the library throws. The animate
            // argument is ignored by every method, and each returned task is already complete.
            if (Stack.Count > 0)
                RemovePage(Stack[Stack.Count - 1]);
            return Task.CompletedTask;
        }

        public static Task PopAllAsync(bool animate = true)
        {
            while (Stack.Count > 0)
                RemovePage(Stack[Stack.Count - 1]);
            return Task.CompletedTask;
        }

        public static Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            RemovePage(page);
            return Task.CompletedTask;
        }

        private static void RemovePage(PopupPage page)
        {
            if (Stack.Remove(page))
                page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.PopAsync(animate);
        }
    }
}
