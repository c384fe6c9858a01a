/*
 * Builds the row that shows one hazard action: a pale grid of three equal columns, with grey
 * captions on top and the bound action text, due date and responsible person below. The hazard
 * card uses it as the item template of its action list, so each row binds to one action item.
 * OnDisappearing only calls the base implementation.
 */
using System;
using Xamarin.Forms;

namespace RiskAssessmentApp.Views
{
    public partial class HazardListPage : ContentPage
    {
        #region Overridden Methods
        /// <summary>
        /// Adds no cleanup of its own when the page is left; the base call is the whole behaviour.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        #endregion

        #region Templates
        /// <summary>
        /// Used as a DataTemplate factory, so it runs once per displayed action and each call makes
        /// new labels. The item becomes the cell's BindingContext, and the three binding paths
        /// below are read from that item.
        /// </summary>
        private ViewCell CreateHazardActionView()
        {
                RowDefinition captionRow = new RowDefinition();
                // Auto sizes each row to its tallest label; with Auto the numeric value has no
                // effect.
                captionRow.Height = new GridLength(0, GridUnitType.Auto);

                RowDefinition valueRow = new RowDefinition();
                valueRow.Height = new GridLength(0, GridUnitType.Auto);

                ColumnDefinition actionColumn = new ColumnDefinition();
                // Three star columns of weight 1 split the width evenly. On a 300-wide grid, the
                // 10 units of padding on each side leave 280, so each column gets about 93.
                actionColumn.Width = new GridLength(1, GridUnitType.Star);

                ColumnDefinition dueDateColumn = new ColumnDefinition();
                dueDateColumn.Width = new GridLength(1, GridUnitType.Star);

                ColumnDefinition personColumn = new ColumnDefinition();
                personColumn.Width = new GridLength(1, GridUnitType.Star);

                var grid = new Grid
                {
                    Padding = new Thickness(10,10),
                    BackgroundColor = Color.FromHex("#F3E6E6"),
                    RowDefinitions =
                    {
                        captionRow,
                        valueRow
                    },
                    ColumnDefinitions =
                    {
                        actionColumn,
                        dueDateColumn,
                        personColumn
                    },
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Children.Add(view, left, top) takes the column first and then the row, so this
                // caption goes in column 0, row 0, and its value goes beneath it in row 1. The
                // resource lookups index Application.Current.Resources directly, so a missing key
                // or a value of the wrong type throws while the cell is built.
                grid.Children.Add(new Label() { FontSize = (double)Application.Current.Resources["TextFontSize"], HorizontalOptions = LayoutOptions.StartAndExpand, Text = Constants.Action, TextColor = (Color)Application.Current.Resources["ThemeGrayColor"], VerticalOptions = LayoutOptions.CenterAndExpand }, 0, 0);
                var actionLabel = new Label() { FontSize = (double)Application.Current.Resources["TextFontSize"], HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = (Color)Application.Current.Resources["ThemeBlackColor"], VerticalOptions = LayoutOptions.CenterAndExpand };
                // A path the item lacks is not an error: the binding fails quietly and the label
                // stays empty.
                actionLabel.SetBinding(Label.TextProperty, "HazardAction");
                grid.Children.Add(actionLabel, 0, 1);

                grid.Children.Add(new Label() { FontSize = (double)Application.Current.Resources["TextFontSize"], HorizontalOptions = LayoutOptions.StartAndExpand, Text = Constants.DueDate, TextColor = (Color)Application.Current.Resources["ThemeGrayColor"], VerticalOptions = LayoutOptions.CenterAndExpand }, 1, 0);
                var dueDateLabel = new Label() { FontSize = (double)Application.Current.Resources["TextFontSize"], HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = (Color)Application.Current.Resources["ThemeBlackColor"], VerticalOptions = LayoutOptions.CenterAndExpand };
                // The label binds the text form HazardDueDateText rather than a date, so the item
                // does any date formatting.
                dueDateLabel.SetBinding(Label.TextProperty, "HazardDueDateText");
                grid.Children.Add(dueDateLabel, 1, 1);

                grid.Children.Add(new Label() { FontSize = (double)Application.Current.Resources["TextFontSize"], HorizontalOptions = LayoutOptions.StartAndExpand, Text = Constants.Person, TextColor = (Color)Application.Current.Resources["ThemeGrayColor"], VerticalOptions = LayoutOptions.CenterAndExpand }, 2, 0);
                var personLabel = new Label() { FontSize = (double)Application.Current.Resources["TextFontSize"], HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = (Color)Application.Current.Resources["ThemeBlackColor"], VerticalOptions = LayoutOptions.CenterAndExpand };
                personLabel.SetBinding(Label.TextProperty, "HazardPerson");
                grid.Children.Add(personLabel, 2, 1);

                // A ListView template must produce a Cell, so the grid is wrapped in a ViewCell.
                return new ViewCell
                {
                    View = grid
                };
                    }
        #endregion
    }
}
