using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace BelveTix.Popups
{
    /// <summary>
    /// Shown while a request to the service is in progress.
    /// </summary>
    public class LoadingPopup : PopupPage
    {
        public LoadingPopup()
        {
            Content = new ActivityIndicator { IsRunning = true, Color = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        }
    }
}
