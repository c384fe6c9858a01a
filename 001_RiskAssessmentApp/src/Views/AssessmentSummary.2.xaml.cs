using System;
using Acr.UserDialogs;
using RiskAssessmentApp.Database;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Repository;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    public partial class AssessmentSummary : ContentPage
    {
        private sealed partial class ActivityCellTemplate
        {
            internal object[] parentValues;
            internal AssessmentSummary root;

            internal object LoadDataTemplate()
            {
                var activityCell = new ViewCell();

                var cardFrame = new Frame
                {
                    Margin = new Thickness(10, 10, 10, 5),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.FromHex("#F8F8F8"),
                    BorderColor = Color.FromHex("#F8F8F8"),
                    CornerRadius = 8,
                    HasShadow = false
                };

                var cardContent = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var headerGrid = new Grid
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Color.FromHex("#E8E6E6"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                headerGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ActivityName", converter: FindResource(root, "NegativeStringToBoolConverter") as IValueConverter));
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var activityLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(activityLabel, 0);
                activityLabel.SetBinding(Label.TextProperty, "ActivityName");
                if (FindResource(root, "ThemeBlackColor") is Color textColor)
                {
                    activityLabel.TextColor = textColor;
                }

                headerGrid.Children.Add(activityLabel);
                cardContent.Children.Add(headerGrid);

                var hazardList = new StackLayout
                {
                    Padding = new Thickness(10)
                };
                hazardList.SetBinding(BindableLayout.ItemsSourceProperty, "HazardList");

                var hazardLoader = new HazardItemTemplate();
                var hazardTemplate = new DataTemplate(hazardLoader.LoadDataTemplate);
                var hazardParents = new object[parentValues.Length + 5];
                Array.Copy(parentValues, 0, hazardParents, 5, parentValues.Length);
                hazardParents[0] = hazardTemplate;
                hazardParents[1] = hazardList;
                hazardParents[2] = cardContent;
                hazardParents[3] = cardFrame;
                hazardParents[4] = activityCell;
                hazardLoader.parentValues = hazardParents;
                hazardLoader.root = root;
                BindableLayout.SetItemTemplate(hazardList, hazardTemplate);

                cardContent.Children.Add(hazardList);
                cardFrame.Content = cardContent;
                activityCell.View = cardFrame;
                return activityCell;
            }

            private static object FindResource(AssessmentSummary page, string key)
            {
                if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                return null;
            }

            internal sealed partial class HazardItemTemplate
            {
                internal object[] parentValues;
                internal AssessmentSummary root;
            }
        }
    }
}
