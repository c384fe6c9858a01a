using System;
using RiskAssessmentApp.Interfaces;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class AssessmentReviewPage : ContentPage {
    private bool safeAreaSetInitially = false;
    private RiskAssessmentApp.ViewModels.AssessmentReviewViewModel assessmentReviewViewModel;
    public AssessmentReviewPage(RiskAssessmentApp.Models.RiskAssessmentModel riskAssessmentModel) {
      try {
        InitializeComponent ();
        assessmentReviewViewModel = new RiskAssessmentApp.ViewModels.AssessmentReviewViewModel(this,riskAssessmentModel);
        if (!safeAreaSetInitially) {
          SetSafeAreaOnContentContainer ();
          safeAreaSetInitially = true;
        } 
        BindingContext = assessmentReviewViewModel;
        SizeChanged += OnSizeChanged;
      }
      catch (Exception) {

      }
    }
    protected override void OnAppearing() {
      base.OnAppearing();

      Action action = async () => { // wraps a task with void returntype and makes it fire and forget. 
        await assessmentReviewViewModel.GetLocalData();
      }; action();

      DependencyService.Get<IStatusBarStyleManager>().SetWhiteTheme();
    }
    private void SetSafeAreaOnContentContainer() {
      try {
        if (Device.RuntimePlatform == "iOS") {
          Thickness tempThickness = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
          tempThickness.Top +=20;
          Content.Margin = tempThickness;
        }
      } catch (Exception e) { Console.WriteLine("Error -" + e.Message); }
    }
    public void OnSizeChanged(object sender, EventArgs e) {
      try {
        bgImage.Source = ManageBackground.GetBackgroundImage(Height,Width);
      } catch(Exception ex) { Console.WriteLine("Error - "+ex.Message); }
    }
  }
}
