/*
 * Builds the editable cell for one hazard action in the add-hazard popup. It has edit and delete
 * icons, entries for the remedial action and the responsible person, a due-date row tied to a
 * hidden DatePicker, and update and cancel buttons. Every command is found through this page's
 * BindingContext, while text and date bind to the action item that is the cell's context. The
 * item's IsActionControlEnabled switches the three input blocks and shows or hides the buttons, so
 * one cell serves both the viewing and editing states.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.effects;
using RiskAssessmentApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views.popup
{
    public partial class AddHazardPopup : ContentPage
    {
        /// <summary>
        /// Builds a new cell on each call, with nothing shared between cells. Its BindingContext,
        /// the action item, feeds every path that does not start with BindingContext.
        /// </summary>
        ExtendedViewCell CreateHazardActionCell()
        {
            var cell = new ExtendedViewCell();
            // The selection colour matches the white background, so selecting a row shows no
            // visible change.
            cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.White);

            var grid = new Grid
            {
                Margin = new Thickness(0, 20, 0, 0),
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grid.SetValue(RoundCornersEffect.CornerRadiusProperty, 10);
            // Fixed heights of 40, 72, 72 and 75 hold the icons, action, person and date, and an
            // Auto row takes the buttons. The 70-high entries fit inside the 72 rows.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(72) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(72) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(75) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Column 0 stretches and column 1 fits the delete icon, so the edit icon, aligned to
            // End in column 0, sits just to the left of it.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Edit icon
            var editImage = new Image
            {
                Margin = new Thickness(10),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "editAction.png",
                WidthRequest = 30
            };
            Grid.SetRow(editImage, 0);
            Grid.SetColumn(editImage, 0);
            var editTap = new TapGestureRecognizer();
            // With source: this the command is looked up on the popup page's BindingContext, and
            // "." passes the action item itself.
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditHazardActionCommand", source: this));
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            editImage.GestureRecognizers.Add(editTap);
            grid.Children.Add(editImage);

            // Delete icon
            var deleteImage = new Image
            {
                Margin = new Thickness(10),
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "DustbinIcon.png",
                WidthRequest = 30
            };
            Grid.SetRow(deleteImage, 0);
            Grid.SetColumn(deleteImage, 1);
            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteHazardActionCommand", source: this));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteImage.GestureRecognizers.Add(deleteTap);
            grid.Children.Add(deleteImage);

            // Remedial action
            var actionStack = new StackLayout();
            Grid.SetRow(actionStack, 1);
            Grid.SetColumn(actionStack, 0);
            Grid.SetColumnSpan(actionStack, 2);
            // IsActionControlEnabled on the action item enables or disables this block; the person
            // and date blocks use the same flag.
            actionStack.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsActionControlEnabled"));
            var actionEntry = new CustomEntry
            {
                BackgroundColor = Color.Transparent
            };
            actionEntry.SetValue(CustomEntry.BottomLineColorProperty, Color.Black);
            // The casts assume the resource types; a wrong type throws InvalidCastException and a
            // missing key throws from FindResource.
            actionEntry.FontSize = (double)FindResource("EntryFontSize");
            actionEntry.HeightRequest = 70;
            actionEntry.SetValue(CustomEntry.IsBottomLineVisibleProperty, true);
            actionEntry.Placeholder = "Remedial action(Leave blank if N/A)";
            actionEntry.PlaceholderColor = (Color)FindResource("ThemeGrayColor");
            // Entry.Text binds two-way by default, so typing writes straight into HazardAction on
            // the item.
            actionEntry.SetBinding(Entry.TextProperty, new Binding("HazardAction"));
            actionEntry.TextColor = (Color)FindResource("ThemeBlackColor");
            actionEntry.Visual = VisualMarker.Material;
            actionStack.Children.Add(actionEntry);
            grid.Children.Add(actionStack);

            // Person to action works
            var personStack = new StackLayout();
            Grid.SetRow(personStack, 2);
            Grid.SetColumn(personStack, 0);
            Grid.SetColumnSpan(personStack, 2);
            personStack.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsActionControlEnabled"));
            var personEntry = new CustomEntry
            {
                BackgroundColor = Color.Transparent
            };
            personEntry.SetValue(CustomEntry.BottomLineColorProperty, Color.Black);
            personEntry.FontSize = (double)FindResource("EntryFontSize");
            personEntry.HeightRequest = 70;
            personEntry.SetValue(CustomEntry.IsBottomLineVisibleProperty, true);
            personEntry.Placeholder = "Person to action works";
            personEntry.PlaceholderColor = (Color)FindResource("ThemeGrayColor");
            // Like the action entry, this writes typed text back into HazardPerson on the item.
            personEntry.SetBinding(Entry.TextProperty, new Binding("HazardPerson"));
            personEntry.TextColor = (Color)FindResource("ThemeBlackColor");
            personEntry.Visual = VisualMarker.Material;
            personStack.Children.Add(personEntry);
            grid.Children.Add(personStack);

            // Due date
            var dateStackLayout = new StackLayout
            {
                StyleId = "dateStackLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(dateStackLayout, 3);
            Grid.SetColumn(dateStackLayout, 0);
            Grid.SetColumnSpan(dateStackLayout, 2);
            dateStackLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsActionControlEnabled"));

            // The picker is created first so that the tap recognizer below can take it as its
            // command parameter.
            var actionDueDatePicker = new DatePicker
            {
                StyleId = "ActiondueDatePicker"
            };

            var dateGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var dateTap = new TapGestureRecognizer();
            dateTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenActionDatePickerCommand", source: this));
            // The parameter is set directly rather than bound, so the command receives this cell's
            // own DatePicker instance.
            dateTap.CommandParameter = actionDueDatePicker;
            dateGrid.GestureRecognizers.Add(dateTap);
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // This row of entry and calendar icon is created with IsEnabled false. The row
            // responds through the tap recognizer on dateGrid, which runs
            // OpenActionDatePickerCommand.
            var dateRow = new StackLayout
            {
                IsEnabled = false,
                Orientation = StackOrientation.Horizontal
            };
            var dueDateEntry = new CustomEntry
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(dueDateEntry, 0);
            dueDateEntry.SetValue(CustomEntry.IsBottomLineVisibleProperty, false);
            dueDateEntry.Placeholder = "Due Date";
            // The entry shows the text form HazardDueDateText, while the picker below binds the
            // date value HazardDueDate.
            dueDateEntry.SetBinding(Entry.TextProperty, new Binding("HazardDueDateText"));
            dueDateEntry.TextColor = (Color)FindResource("ThemeBlackColor");
            dueDateEntry.VerticalOptions = LayoutOptions.CenterAndExpand;
            dueDateEntry.Visual = VisualMarker.Material;
            dateRow.Children.Add(dueDateEntry);

            var calendarImage = new Image
            {
                Margin = new Thickness(0, 0, 17, 0),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "Calender.png",
                WidthRequest = 25
            };
            Grid.SetColumn(calendarImage, 1);
            dateRow.Children.Add(calendarImage);
            dateGrid.Children.Add(dateRow);
            dateStackLayout.Children.Add(dateGrid);

            var pickerStack = new StackLayout
            {
                IsVisible = false
            };
            // The picker's stack is invisible, so the picker never shows in the row.
            // DatePicker.Date binds two-way by default to HazardDueDate.
            actionDueDatePicker.SetBinding(DatePicker.DateProperty, new Binding("HazardDueDate"));
            pickerStack.Children.Add(actionDueDatePicker);
            dateStackLayout.Children.Add(pickerStack);

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The grey 1-unit BoxView draws the date field's underline, since this entry's own
            // bottom line is turned off.
            separator.Color = (Color)FindResource("ThemeGrayColor");
            dateStackLayout.Children.Add(separator);
            grid.Children.Add(dateStackLayout);

            // Buttons
            var buttonGrid = new Grid
            {
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(buttonGrid, 4);
            Grid.SetColumn(buttonGrid, 0);
            Grid.SetColumnSpan(buttonGrid, 2);
            // The buttons use IsVisible rather than IsEnabled on the same flag, so they are
            // hidden, not greyed out, when IsActionControlEnabled is false.
            buttonGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsActionControlEnabled"));
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Two star columns of weight 1 give UPDATE and CANCEL equal halves of the width.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var updateButton = new Button();
            Grid.SetRow(updateButton, 0);
            Grid.SetColumn(updateButton, 0);
            // Both buttons pass the action item through "." and find their command on the popup
            // page's context.
            updateButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateHazardActionCommand", source: this));
            updateButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            updateButton.Style = (Style)FindResource("RedButton");
            updateButton.Text = "UPDATE";
            buttonGrid.Children.Add(updateButton);

            var cancelButton = new Button();
            Grid.SetRow(cancelButton, 0);
            Grid.SetColumn(cancelButton, 1);
            cancelButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CancelHazardActionCommand", source: this));
            cancelButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            cancelButton.Style = (Style)FindResource("RedButton");
            cancelButton.Text = "CANCEL";
            buttonGrid.Children.Add(cancelButton);

            grid.Children.Add(buttonGrid);

            cell.View = grid;
            return cell;
        }
    }
}
