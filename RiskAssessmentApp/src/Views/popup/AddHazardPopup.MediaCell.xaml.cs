/*
 * Builds one row of the popup's uploaded-media list: a rounded grey strip with the media type
 * icon, the bound file name and a dustbin icon. Tapping the dustbin sends the item to
 * DeleteMediaCommand found through addhazardpopup. FindResource supplies the font sizes and
 * colours for this cell and for the action cell, checking the page's own resources before the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.effects;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;

namespace RiskAssessmentApp.Views.popup
{
    public partial class AddHazardPopup : ContentPage
    {
        // Row of the uploaded media list: type icon, file name and delete icon.
        private ViewCell CreateMediaItemCell()
        {
            var mediaCell = new ExtendedViewCell();
            // The white selection colour means selecting a media row shows no highlight.
            mediaCell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.White);

            var rowGrid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.FromHex("#E4E4E4"),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rowGrid.SetValue(RoundCornersEffect.CornerRadiusProperty, 12);
            // Two 40-unit columns frame a star column. On a 320-wide row, the 10 units of padding
            // on each side leave 300, so the file name gets 220 units. Longer names are cut with
            // an ellipsis at the end.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var mediaTypeImage = new Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            mediaTypeImage.SetBinding(Image.SourceProperty, "MediaTypeImage");
            Grid.SetColumn(mediaTypeImage, 0);
            rowGrid.Children.Add(mediaTypeImage);

            var fileNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindResource("EntryFontSize"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)FindResource("ThemeBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The string overload binds by path on the media item, just as MediaTypeImage does
            // above.
            fileNameLabel.SetBinding(Label.TextProperty, "UploadedFileName");
            Grid.SetColumn(fileNameLabel, 1);
            rowGrid.Children.Add(fileNameLabel);

            var deleteImage = new Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("DustbinIcon.png")
            };
            var deleteTap = new TapGestureRecognizer();
            // The command is found on addhazardpopup's BindingContext, and "." passes the tapped
            // media item.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteMediaCommand", source: addhazardpopup));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteImage.GestureRecognizers.Add(deleteTap);
            Grid.SetColumn(deleteImage, 2);
            rowGrid.Children.Add(deleteImage);

            mediaCell.View = rowGrid;
            return mediaCell;
        }

        /// <summary>
        /// A key found in neither dictionary makes the application dictionary indexer throw
        /// KeyNotFoundException. The casts at the call sites throw if the stored value is of
        /// another type.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
