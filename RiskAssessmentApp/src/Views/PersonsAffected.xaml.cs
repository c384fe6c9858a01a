/*
 * Code-behind for the persons-affected step. It binds the page to a view model built from this
 * page and the selected assessment, recomputes the background image from the page's height and
 * width on every size change, and applies the white status-bar theme each time the page appears.
 */
using RiskAssessmentApp.Interfaces;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    /// <summary>
    /// Step 2 of 4: who the assessed work affects.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonsAffected : ContentPage
    {
        public PersonsAffected(RiskAssessmentModel selectedData)
        {
            InitializeComponent();
            BindingContext = new PersonsAffectedViewModel(this, selectedData);
            SizeChanged += (sender, e) => bgImage.Source = Services.ManageBackground.GetBackgroundImage(Height, Width);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IStatusBarStyleManager>().SetWhiteTheme();
        }
    }
}
