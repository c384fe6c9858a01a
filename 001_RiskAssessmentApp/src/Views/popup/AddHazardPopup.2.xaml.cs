using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.UtilityClass;
using RiskAssessmentApp.ViewModels.popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace RiskAssessmentApp.Views.popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddHazardPopup : ContentPage
    {
        public AddHazardPopup()
        {
            InitializeComponent();
        }
    }
}
