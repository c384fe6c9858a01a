/*
 * Page that builds its view model with a reference to itself, binds to it, and has it fetch data
 * each time the page appears.
 */
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncompleteRiskListPage : ContentPage
    {
        IncompleteRiskListViewModel incompleteRiskListViewModel;
        public IncompleteRiskListPage()
        {
            InitializeComponent();
            incompleteRiskListViewModel = new IncompleteRiskListViewModel(this);
            BindingContext = incompleteRiskListViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including on returning from other pages, not only after
            // construction.
            incompleteRiskListViewModel.FetchData();
        }
    }
}
