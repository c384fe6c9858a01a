using Rg.Plugins.Popup.Pages;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplateManagerActionPopup : PopupPage
    {
        public TemplateManagerActionPopup(TemplateManagerListViewModel templateManagerListViewModel,bool IsDownloaded,bool IsUpdated)
        {
            InitializeComponent();
            BindingContext = templateManagerListViewModel;

            if (IsDownloaded)
            {
                if (IsUpdated)
                {
                    Updated.IsVisible = true;
                }
                else
                {
                    downloaded.IsVisible = true;
                }
            }
            else
            {
                notDownloaded.IsVisible = true;
            }


        }
    }
}
