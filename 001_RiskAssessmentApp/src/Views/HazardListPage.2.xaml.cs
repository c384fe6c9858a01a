using System;
using Acr.UserDialogs;
using Plugin.DeviceInfo;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Utilities;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Rg.Plugins.Popup.Services.PopupNavigation;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HazardListPage : ContentPage
    {
        public HazardListPage()
        {
            InitializeComponent();
            HazardListViewModel hazardListViewModel = new HazardListViewModel();
            BindingContext = hazardListViewModel;
            hazardListViewModel.LoadHazardListFromLocalDB();
            AppSetting.hazardListNavigationType = Constants.HazardListNavigationType;
        }

        public void RenderImage()
        {
            bgImage.Scale = 1;
            bgImage.TranslationY = 0;
            bgImage.HeightRequest = 150;

            if (CrossDeviceInfo.Current.Model.Contains("X"))
            {
                bgImage.Scale = 1.3;
                bgImage.TranslationY = -20;
            }
        }
    }
}
