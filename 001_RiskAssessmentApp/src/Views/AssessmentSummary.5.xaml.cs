using System;

using Rg.Plugins.Popup.Extensions;
using RiskAssessmentApp.Helpers;
using RiskAssessmentApp.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssessmentSummary : ContentPage
	{
        public AssessmentSummary()
		{
			InitializeComponent();
		}

        private DataTemplate CreateHazardItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Color.FromHex("#F3E6E6"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                AddCaption(grid, Constants.Action, 0);
                AddValue(grid, "HazardAction", 0);
                AddCaption(grid, Constants.DueDate, 1);
                AddValue(grid, "HazardDueDateText", 1);
                AddCaption(grid, Constants.Person, 2);
                AddValue(grid, "HazardPerson", 2);

                return new ViewCell { View = grid };
            });
        }

        private void AddCaption(Grid grid, string text, int column)
        {
            var label = CreateCellLabel("ThemeGrayColor");
            label.Text = text;
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        private void AddValue(Grid grid, string bindingPath, int column)
        {
            var label = CreateCellLabel("ThemeBlackColor");
            label.SetBinding(Label.TextProperty, new Binding(bindingPath));
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        private Label CreateCellLabel(string colorKey)
        {
            return new Label
            {
                FontSize = (double)FindResource("TextFontSize"),
                TextColor = (Color)FindResource(colorKey),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

	}

}
