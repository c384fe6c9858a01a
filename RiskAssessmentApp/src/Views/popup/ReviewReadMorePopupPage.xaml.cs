/*
 * Shows a popup whose body is one of three XAML sections, picked by the topic string, and whose OK
 * button closes it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewReadMorePopupPage : PopupPage
    {
        // topic can be "private", "one-off", or "signed-off" to set correct body content
        public ReviewReadMorePopupPage(string topic)
        {
            InitializeComponent();

            // Any other topic, null included, leaves all three sections as the XAML sets them.
            if (topic == "private")
            {
                this.@private.IsVisible = true;
                this.oneOff.IsVisible = false;
                this.signedOff.IsVisible = false;
            }
            else if (topic == "one-off")
            {
                this.@private.IsVisible = false;
                this.oneOff.IsVisible = true;
                this.signedOff.IsVisible = false;
            }
            else if (topic == "signed-off")
            {
                this.@private.IsVisible = false;
                this.oneOff.IsVisible = false;
                this.signedOff.IsVisible = true;
            }
        }

        async void OkButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // PopAllAsync closes every popup on the stack, not just this one.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
