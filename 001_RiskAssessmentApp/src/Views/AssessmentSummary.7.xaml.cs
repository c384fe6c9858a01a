using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using RiskAssessmentApp.Dependency;
using RiskAssessmentApp.effects;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Repository;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentSummary : ContentPage
    {

		public  AssessmentSummary ()
        {
			InitializeComponent();
			ObservableCollection<UserLogin> obc = new ObservableCollection<UserLogin>(App.dt.getMultipleData());
        }

        private ViewCell CreateUserCell()
        {
            Grid grid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Label lblUsername = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetThemeColor("ThemeBlackColor")
            };
            lblUsername.SetBinding(Label.TextProperty, "Username");
            Grid.SetRow(lblUsername, 0);
            Grid.SetColumn(lblUsername, 0);
            grid.Children.Add(lblUsername);

            Label lblPermission = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = GetThemeColor("ThemeBlackColor")
            };
            lblPermission.SetBinding(Label.TextProperty, "Permission");
            Grid.SetRow(lblPermission, 0);
            Grid.SetColumn(lblPermission, 1);
            grid.Children.Add(lblPermission);

            BoxView separator = new BoxView
            {
                HeightRequest = 1,
                Color = GetThemeColor("ThemeGrayColor")
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }

        private Color GetThemeColor(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
       
    }
}
