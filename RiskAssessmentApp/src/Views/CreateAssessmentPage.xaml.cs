using Acr.UserDialogs;
using RiskAssessmentApp.Interfaces;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;
using System;
using Xamarin.Forms;

namespace RiskAssessmentApp.Views
{
	public partial class CreateAssessmentPage : ContentPage
	{
		/// <summary>
		/// The safe area set initially.
		/// </summary>
		private bool safeAreaSetInitially;

		/// <summary>
		/// The create assessment view model.
		/// </summary>
		private CreateAssessmentViewModel createAssessmentViewModel;

		public CreateAssessmentPage(RiskAssessmentModel selectedData)
		{
			try
			{
				InitializeComponent();
				if (!safeAreaSetInitially)
				{
					SetSafeAreaOnContentContainer();
					safeAreaSetInitially = true;
				}

				createAssessmentViewModel = new CreateAssessmentViewModel(this, selectedData);
				BindingContext = createAssessmentViewModel;
				SizeChanged += OnSizeChanged;
			}
			catch (Exception ex)
			{
				UserDialogs.Instance.Alert(ex.Message);
			}
		}
	   
		/// <summary>
		/// Shows the status bar in the white theme whenever the page appears.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			DependencyService.Get<IStatusBarStyleManager>().SetWhiteTheme();
		}

		/// <summary>
		/// On iOS, sets the content margin to the safe area insets plus 20 at the top.
		/// </summary>
		private void SetSafeAreaOnContentContainer()
		{
			try
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					// What we're going to do here is grab the SafeAreaInsets padding (which is unfortunately of type Thickness and not
					// just an int) -- and then alter the Top value for our own padding.
					var padding = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
					padding.Top += 20;
					Content.Margin = padding;
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Error -" + ex.Message);
			}
		}

		/// <summary>
		/// Sets the background image that fits the new size.
		/// </summary>
		/// <param name="sender">The page.</param>
		/// <param name="e">The event data.</param>
		public void OnSizeChanged(object sender, EventArgs e)
		{
			try
			{
				bgImage.Source = Services.ManageBackground.GetBackgroundImage(Height, Width);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Error - " + ex.Message);
			}
		}
	}
}
