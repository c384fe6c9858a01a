/*
 * Page that builds its view model with a reference to itself and binds to it, recomputes the view
 * model's read-more text whenever the page resizes, and reloads the data on every appearance.
 */
using RiskAssessmentApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplateManagerList : ContentPage
    {

        TemplateManagerListViewModel templateManagerListViewModel;
        public TemplateManagerList()
        {
            InitializeComponent();
            templateManagerListViewModel = new TemplateManagerListViewModel(this);
            this.BindingContext = templateManagerListViewModel;
            this.SizeChanged += TemplateManagerList_SizeChanged;

        }

        private void TemplateManagerList_SizeChanged(object sender, EventArgs e)
        {
            // Size changes can change how much text fits, so the read-more text is recalculated
            // here.
            templateManagerListViewModel.ReadMoreTextMethod();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Wrapping the await in an Action lets OnAppearing return before LoadData finishes.
            Action action = async () =>
            {
                await templateManagerListViewModel.LoadData();
            };
            action();
        }
    }
}
