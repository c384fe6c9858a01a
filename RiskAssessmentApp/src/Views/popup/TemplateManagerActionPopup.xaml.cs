/*
 * Popup bound to the template list view model that makes one of three status elements visible,
 * chosen from whether a template is downloaded and whether it is current.
 */
using Rg.Plugins.Popup.Pages;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplateManagerActionPopup : PopupPage
    {
        public TemplateManagerActionPopup(TemplateManagerListViewModel templateManagerListViewModel,bool isDownloaded,bool isUpToDate)
        {
            InitializeComponent();
            BindingContext = templateManagerListViewModel;

            // isUpToDate only counts when isDownloaded is true, so false/true still shows
            // notDownloaded.
            if (isDownloaded)
            {
                if (isUpToDate)
                {
                    upToDate.IsVisible = true;
                }
                else
                {
                    outdated.IsVisible = true;
                }
            }
            else
            {
                notDownloaded.IsVisible = true;
            }


        }
    }
}
