// Stand-in for the Rg.Plugins.Popup package (not served here): a popup page type and a real
// stack of shown popups. Only the members that BelveTix calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            return Task.CompletedTask;
        }

        /// <summary>Removes the top popup; on an empty stack nothing happens.</summary>
        public Task PopAsync(bool animate = true)
        {
            if (stack.Count > 0)
                stack.RemoveAt(stack.Count - 1);
            return Task.CompletedTask;
        }
    }
}
