/*
 * Builds the view for one hazard inside an activity card. It has a header with the bound title,
 * subtitle, status text, status images and an attachment icon, then a fixed-row list of the
 * hazard's actions, then a one-unit grey rule. A tap anywhere on the card sends the hazard item to
 * OpenEditDelHazardOptionCommand on root's BindingContext. GetStaticResource reads typed style
 * values, checking the page's resources before the application's.
 */
using RiskAssessmentApp.Interfaces;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    public partial class HazardListPage : ContentPage
    {
        #region Templates
        /// <summary>
        /// The returned View is the item view of the BindableLayout in each activity cell, so its
        /// BindingContext is one entry of that activity's HazardList.
        /// </summary>
        private View CreateHazardCardView()
        {
            var cardGrid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var cardTap = new TapGestureRecognizer();
            // The command comes from root's context and the parameter from the card's own context,
            // so the handler receives the tapped hazard.
            cardTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenEditDelHazardOptionCommand", source: root));
            cardTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            cardGrid.GestureRecognizers.Add(cardTap);

            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The header and the action list rows size to their content. The third row is a fixed
            // 1-unit strip for the separator.
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Column 0 takes the remaining width for the text, and the two Auto columns size to
            // the status elements and the attachment icon.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = GetStaticResource<double>("HigherFontSize"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaxLines = 1,
                TextColor = GetStaticResource<Color>("ThemeBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            // Binding paths are case-sensitive, so title and subtitle must match the property
            // names on the hazard item exactly as written.
            titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
            headerGrid.Children.Add(titleLabel);

            var subtitleLabel = new Label
            {
                FontSize = GetStaticResource<double>("TextFontSize"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaxLines = 2,
                TextColor = GetStaticResource<Color>("ThemeGrayColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(subtitleLabel, 1);
            Grid.SetColumn(subtitleLabel, 0);
            subtitleLabel.SetBinding(Label.TextProperty, new Binding("subtitle"));
            headerGrid.Children.Add(subtitleLabel);

            var statusLabel = new Label
            {
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = GetStaticResource<Color>("ThemeBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The status text sits above the status image in column 1. An Auto column takes its
            // widest child, which here is the image's 100-unit width request.
            Grid.SetRow(statusLabel, 0);
            Grid.SetColumn(statusLabel, 1);
            statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
            headerGrid.Children.Add(statusLabel);

            var statusImage = new Image
            {
                HeightRequest = 30,
                WidthRequest = 100
            };
            Grid.SetRow(statusImage, 1);
            Grid.SetColumn(statusImage, 1);
            statusImage.SetBinding(Image.SourceProperty, new Binding("StatusImage"));
            headerGrid.Children.Add(statusImage);

            // A second image with the same StatusImage binding goes into the same cell. It is
            // added later, so it draws over the first one.
            var statusOverlayImage = new Image
            {
                HeightRequest = 30,
                WidthRequest = 100
            };
            Grid.SetRow(statusOverlayImage, 1);
            Grid.SetColumn(statusOverlayImage, 1);
            statusOverlayImage.SetBinding(Image.SourceProperty, new Binding("StatusImage"));
            headerGrid.Children.Add(statusOverlayImage);

            var attachmentImage = new Image
            {
                HeightRequest = 30,
                Source = "AttachmentIcon.png",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 30
            };
            Grid.SetRow(attachmentImage, 0);
            // Spanning both header rows while aligned to Start keeps the 30x30 icon at the top.
            // IsMediaAvailable on the hazard shows or hides it.
            Grid.SetRowSpan(attachmentImage, 2);
            Grid.SetColumn(attachmentImage, 2);
            attachmentImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMediaAvailable"));
            headerGrid.Children.Add(attachmentImage);

            cardGrid.Children.Add(headerGrid);

            // A RowHeight of 70 with HasUnevenRows false gives every action row the same height,
            // whatever the length of its text. Selection is off, so taps do not highlight rows.
            // Each row comes from CreateHazardActionView.
            var actionListView = new ListView
            {
                HasUnevenRows = false,
                RowHeight = 70,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreateHazardActionView)
            };
            Grid.SetRow(actionListView, 1);
            // Each entry of HazardActionList becomes the BindingContext of one action row.
            actionListView.SetBinding(ListView.ItemsSourceProperty, new Binding("HazardActionList"));
            cardGrid.Children.Add(actionListView);

            // The BoxView has no HeightRequest, so it fills the 1-unit third row and draws a thin
            // rule under each hazard.
            var separator = new BoxView
            {
                BackgroundColor = GetStaticResource<Color>("ThemeGrayColor")
            };
            Grid.SetRow(separator, 2);
            cardGrid.Children.Add(separator);

            return cardGrid;
        }

        /// <summary>
        /// Casts straight to T, so the stored value must be exactly that type. For example, an int
        /// stored under HigherFontSize makes the unboxing cast to double throw
        /// InvalidCastException.
        /// </summary>
        private T GetStaticResource<T>(string key)
        {
            // A key present on the page overrides the application value; a key in neither throws
            // from the application dictionary indexer.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
        #endregion
    }
}
