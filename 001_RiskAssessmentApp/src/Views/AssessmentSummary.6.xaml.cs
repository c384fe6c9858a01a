using System;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.CustomControls;
using SQLite;
using Xamarin.Essentials;


using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    // Defines a partial class for AssessmentSummary, inheriting from ContentPage
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentSummary : ContentPage
    {
        static SQLiteAsyncConnection dbConnection;

        // Create a static instance of FileMetadataKeys class
        public static FileMetadataKeys FileMetadataKeysObj = new FileMetadataKeys();

        // Create a static instance of ManageTry_Catch_GridandLabels class
        public static ManageTry_Catch_GridandLabels LogObj = new ManageTry_Catch_GridandLabels();

        public static int dadCounter = 0;

        // Create a static callback variable
        public static Action OnBackCallback;

        public AssessmentSummary()
        {
            InitializeComponent();
            BaseVersionLabel.Text = "v" + Plugin.DeviceInfo.CrossDeviceInfo.Current.AppVersion;
        }

        protected override void OnAppearing()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        // Header row with the "User" and "Permission" columns
        private DataTemplate CreateUserPermissionHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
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
                    TextColor = GetThemeResourceColor("ThemeBlackColor")
                };
                Grid.SetRow(userLabel, 0);
                Grid.SetColumn(userLabel, 0);
                headerGrid.Children.Add(userLabel);

                var permissionLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = "Permission",
                    TextColor = GetThemeResourceColor("ThemeBlackColor")
                };
                Grid.SetRow(permissionLabel, 0);
                Grid.SetColumn(permissionLabel, 1);
                headerGrid.Children.Add(permissionLabel);

                return headerGrid;
            });
        }

        private Color GetThemeResourceColor(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }

    }
}
