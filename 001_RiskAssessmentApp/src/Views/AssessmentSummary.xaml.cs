using Plugin.DeviceInfo;
using RiskAssessmentApp.ApiMethods;
using RiskAssessmentApp.Common;
using RiskAssessmentApp.Constants;
using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.Repository;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    public partial class AssessmentSummary : ContentPage
    {
        private static DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); 
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) });


                Label lbOption = new Label { Style = (Style)Application.Current.Resources["LabelStyle"] };
                lbOption.SetBinding(Label.TextProperty, "optionTitle");
                lbOption.TextColor = Color.Black;
                lbOption.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(lbOption);


                StackLayout stackLayout = new StackLayout
                {
                    Children =
                    {
                        new CustomEntry
                        {
                            Style = (Style)Application.Current.Resources["CommonEntryStyle"],
                            Margin = new Thickness(0, -7, 0, 0),
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            IsBottomLineVisible = false,
                            WidthRequest = 80,
                            FontSize = (double)Application.Current.Resources["EntryFontSize"],
                            Keyboard = Keyboard.Numeric,
                        }
                    },
                    IsEnabled = false,
                };
                Grid.SetColumn(stackLayout, 1);
                stackLayout.Children[0].SetBinding(Entry.TextProperty, new Binding("optionValueCount", BindingMode.TwoWay));
                stackLayout.Children[0].SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNumeric"));
                grid.Children.Add(stackLayout);

                
                Switch objSwitch = new Switch
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    OnColor = (Color)Application.Current.Resources["ThemeRedColor"],
                    ThumbColor = (Color)Application.Current.Resources["ThemeGrayColor"],
                    IsEnabled = false,
                    Visual = VisualMarker.Material
                };
                Grid.SetColumn(objSwitch, 1);
                objSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsChecked"));
                objSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSwitch"));
                grid.Children.Add(objSwitch);

                Frame objframe = new Frame
                {
                    Content = grid,
                    Margin = new Thickness(0, 5),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromRgb(131, 135, 138),
                    CornerRadius = 5,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                return new ViewCell
                {
                    View = objframe
                };
            });
        }
    }
}
