/*
 * Shows a review page for one risk assessment, with a list of users it is shared with and a
 * background image that follows the page size. The constructor builds the list's header and row
 * templates in code, creates the view model from the page and the model, and makes it the binding
 * context. Each appearance reloads local data through that view model. Delete taps in a row reach
 * the view model's command by binding through the page.
 */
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
    /// <summary>
    /// Guards the one-time safe-area setup in the constructor and is set to true once the margin
    /// has been applied.
    /// </summary>
    private bool safeAreaSetInitially = false;
    private RiskAssessmentApp.ViewModels.AssessmentReviewViewModel assessmentReviewViewModel;
    public AssessmentReviewPage(RiskAssessmentApp.Models.RiskAssessmentModel riskAssessmentModel) {
      // Any exception here is written to the console and the constructor returns normally, so the
      // steps after the failing one are skipped; for example, a failure in InitializeComponent
      // leaves no binding context and no size handler.
      try {
        InitializeComponent ();
        // The templates are assigned after InitializeComponent because that call creates
        // privateAssessmentList. The header factory method is passed as the template's content
        // function.
        privateAssessmentList.HeaderTemplate = new DataTemplate(CreateSharedUserHeader);
        privateAssessmentList.ItemTemplate = CreateSharedUserTemplate();
        assessmentReviewViewModel = new RiskAssessmentApp.ViewModels.AssessmentReviewViewModel(this,riskAssessmentModel);
        if (!safeAreaSetInitially) {
          SetSafeAreaOnContentContainer ();
          safeAreaSetInitially = true;
        } 
        BindingContext = assessmentReviewViewModel;
        // Subscribed last, so each later size change swaps the background using the current Height
        // and Width.
        SizeChanged += OnSizeChanged;
      }
      catch (Exception e) {
        Console.WriteLine("Error -" + e.Message);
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
        // Only iOS gets this adjustment; other platforms keep the content margin from the markup.
        if (Device.RuntimePlatform == Device.iOS) {
          Thickness safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
          // Adds 20 to the top inset and then uses the whole inset as the content margin. For
          // example, a top inset of 10 gives a top margin of 30, while left, right and bottom stay
          // as reported.
          safeAreaInsets.Top +=20;
          Content.Margin = safeAreaInsets;
        }
      } catch (Exception e) { Console.WriteLine("Error -" + e.Message); }
    }
    public void OnSizeChanged(object sender, EventArgs e) {
      try {
        // Any exception from the lookup is logged and the previous image stays in place.
        bgImage.Source = ManageBackground.GetBackgroundImage(Height,Width);
      } catch(Exception ex) { Console.WriteLine("Error - "+ex.Message); }
    }
        /// <summary>
        /// Builds the shared-user header with the same 4.5, 4.5 and 1 star split as the rows, so
        /// the labels line up and the third column stays empty above the delete icons. With 10
        /// stars in total, a 300-wide list gives columns of 135, 135 and 30.
        /// </summary>
        private object CreateSharedUserHeader() {
			object themeBlackColor;
			// Looks in the page's resources first, then in the application's; a key missing from
			// both ends in an exception when the header is built.
			if (!Resources.TryGetValue("ThemeBlackColor", out themeBlackColor))
				themeBlackColor = Application.Current.Resources["ThemeBlackColor"];

			var headerGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var userLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "User",
				TextColor = (Color)themeBlackColor
			};
			Grid.SetColumn(userLabel, 0);
			headerGrid.Children.Add(userLabel);

			var permissionLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "Permission",
				TextColor = (Color)themeBlackColor
			};
			Grid.SetColumn(permissionLabel, 1);
			headerGrid.Children.Add(permissionLabel);

			return headerGrid;
		}

        /// <summary>
        /// Row of a user the assessment is shared with: name, permission and delete icon
        /// </summary>
        private DataTemplate CreateSharedUserTemplate()
        {
            // Each call of this function builds a fresh row, so no view is shared between rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var lblUsername = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = GetColorResource("ThemeBlackColor")
                };
                lblUsername.SetBinding(Label.TextProperty, "Username");
                Grid.SetRow(lblUsername, 0);
                Grid.SetColumn(lblUsername, 0);
                grid.Children.Add(lblUsername);

                var lblPermission = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = GetColorResource("ThemeBlackColor")
                };
                lblPermission.SetBinding(Label.TextProperty, "Permission");
                Grid.SetRow(lblPermission, 0);
                Grid.SetColumn(lblPermission, 1);
                grid.Children.Add(lblPermission);

                var imgDelete = new Image
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Source = ImageSource.FromFile("DustbinIcon.png")
                };
                var tapDelete = new TapGestureRecognizer();
                // A row's binding context is its item, so the command is reached by binding to the
                // page and reading the view model through BindingContext. The "." parameter passes
                // the row's item itself to the command.
                tapDelete.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeletePrivateAssessmentDataCommand", source: this));
                tapDelete.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                imgDelete.GestureRecognizers.Add(tapDelete);
                Grid.SetRow(imgDelete, 0);
                Grid.SetColumn(imgDelete, 2);
                grid.Children.Add(imgDelete);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    Color = GetColorResource("ThemeGrayColor")
                };
                Grid.SetRow(separator, 1);
                // Spans all three columns so the line runs under the name, the permission and the
                // icon.
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Uses the same lookup order as the header; the cast requires the resource to be a Color.
        /// </summary>
        private Color GetColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
  }
}
