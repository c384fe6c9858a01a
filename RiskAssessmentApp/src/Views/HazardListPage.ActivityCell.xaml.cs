/*
 * Builds the outer list row for one activity: a rounded card with a header that holds the activity
 * name and an add-hazard link, followed by a stacked hazard card for each of the activity's
 * hazards. Header taps and add-hazard taps go to commands found on the BindingContext of root,
 * while all other bindings read the activity item itself. FindResource gives styling values,
 * checking the page's resources before the application's. The back-button override pops the page
 * itself.
 */
using RiskAssessmentApp.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    public partial class HazardListPage : ContentPage
    {
        /// <summary>
        /// The pop is started without waiting for it. Returning true marks the press as handled, so
        /// the platform's default back navigation does not also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync();
            return true;
        }

        /// <summary>
        /// For a key that exists in both dictionaries, the page's value is used. A key found in
        /// neither reaches the application dictionary's indexer, which throws KeyNotFoundException.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The constructor installs this as HazardListView's template, so one cell is built per
        /// activity item.
        /// </summary>
        private ExtendedViewCell CreateActivityCell()
        {
            var cell = new ExtendedViewCell();
            // A transparent selection colour means a tapped activity row shows no highlight.
            cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.Transparent);

            var frame = new Frame
            {
                Margin = new Thickness(10, 10, 10, 5),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#F8F8F8"),
                BorderColor = Color.FromHex("#F8F8F8"),
                CornerRadius = 8,
                HasShadow = false
            };

            var container = new StackLayout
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
            // Visibility comes from ActivityName passed through the converter looked up here. The
            // cast throws if that resource is not an IValueConverter.
            headerGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ActivityName", converter: (IValueConverter)FindResource("NegativeStringToBoolConverter")));

            var headerTap = new TapGestureRecognizer();
            // With source: root the path resolves against root's BindingContext, not against the
            // activity item that is the cell's own context.
            headerTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.EditDeleteActivityCommand", source: root));
            // The path "." passes the whole activity item as the command parameter.
            headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            headerGrid.GestureRecognizers.Add(headerTap);

            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var activityLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)FindResource("ThemeBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(activityLabel, 0);
            activityLabel.SetBinding(Label.TextProperty, new Binding("ActivityName"));
            headerGrid.Children.Add(activityLabel);

            var addHazardLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Constants.AddHazardText,
                TextColor = (Color)FindResource("ThemeRedColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(addHazardLabel, 1);

            var addHazardTap = new TapGestureRecognizer();
            addHazardTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.AddHazardCommand", source: root));
            // Only the activity's name string is sent to AddHazardCommand, not the activity item.
            addHazardTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ActivityName"));
            addHazardLabel.GestureRecognizers.Add(addHazardTap);
            headerGrid.Children.Add(addHazardLabel);

            container.Children.Add(headerGrid);

            var hazardLayout = new StackLayout
            {
                Padding = new Thickness(10)
            };
            // BindableLayout repeats the template for every entry in HazardList. All the cards are
            // created at once inside this StackLayout, with no item recycling.
            hazardLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HazardList"));
            // The factory form of DataTemplate calls CreateHazardCardView again for each hazard,
            // so no views are shared between cards.
            BindableLayout.SetItemTemplate(hazardLayout, new DataTemplate(CreateHazardCardView));
            container.Children.Add(hazardLayout);

            frame.Content = container;
            cell.View = frame;
            return cell;
        }
    }
}
