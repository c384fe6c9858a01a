using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using RiskAssessmentApp.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddActivityPopup : PopupPage
    {
        public AddActivityPopup(HazardListViewModel hazardListViewModel)
        {
            try
            {
                InitializeComponent();
                // The XAML binds ActivityName, SaveActivityCommand and CloseActivityPopupCommand, so the
                // given view model must expose all three.
                BindingContext = hazardListViewModel;
            }
            catch (Exception)
            {
            }
        }
    }
}
