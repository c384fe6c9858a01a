/*
 * Builds a read-only summary of one risk assessment, giving the page's three lists their row
 * templates in code before the binding context is set to a SummaryViewModel made from the page and
 * the selected model. Persons-affected rows show a disabled numeric entry or a disabled switch for
 * each option. The hazard list nests three levels: each activity card holds a bindable stack of
 * hazards, and each hazard holds a list of its actions. ActivityCellTemplate builds the card and
 * hands hazard creation back to the page through HazardItemTemplate. Resources are looked up on
 * the page first and then on the application.
 */
using System;
using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentSummary : ContentPage
    {
        public AssessmentSummary(RiskAssessmentModel selectedData)
        {
            // InitializeComponent must run first because it creates the lists that get templates
            // next; the view model is created only after every template is in place.
            InitializeComponent();
            personsAffectedList.ItemTemplate = CreatePersonsAffectedTemplate();
            // Starts the parent chain with an empty array. One loader is created here, and its
            // LoadDataTemplate runs for every activity row.
            hazardList.ItemTemplate = new DataTemplate(new ActivityCellTemplate { parentValues = new object[0], root = this }.LoadDataTemplate);
            privateAssessmentList.HeaderTemplate = CreateUserPermissionHeaderTemplate();
            privateAssessmentList.ItemTemplate = new DataTemplate(CreateUserCell);
            BindingContext = new SummaryViewModel(this, selectedData);
        }

        protected override void OnAppearing()
        {
            // Hides the navigation bar each time the page appears.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Each row is a white bordered frame 50 high, with the option title on the left and a
        /// 100-wide right column shared by the entry and the switch.
        /// </summary>
        private static DataTemplate CreatePersonsAffectedTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Column 0 takes the width left after the fixed 100. For example, a 350-wide grid
                // minus the 10 left padding leaves 340, and 240 of that goes to the title.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); 
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) });


                Label optionLabel = new Label { Style = (Style)Application.Current.Resources["LabelStyle"] };
                optionLabel.SetBinding(Label.TextProperty, "optionTitle");
                optionLabel.TextColor = Color.Black;
                optionLabel.VerticalTextAlignment = TextAlignment.Center;
                // With no row or column set, the title sits in row 0, column 0.
                grid.Children.Add(optionLabel);


                // Disabling the container makes the entry display-only, even though its text
                // binding is two-way.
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
                // The entry is reached as Children[0] because it is created inside the initializer
                // without a variable. Its text binds to optionValueCount and its visibility
                // follows IsNumeric.
                stackLayout.Children[0].SetBinding(Entry.TextProperty, new Binding("optionValueCount", BindingMode.TwoWay));
                stackLayout.Children[0].SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNumeric"));
                grid.Children.Add(stackLayout);

                
                Switch optionSwitch = new Switch
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    OnColor = (Color)Application.Current.Resources["ThemeRedColor"],
                    ThumbColor = (Color)Application.Current.Resources["ThemeGrayColor"],
                    IsEnabled = false,
                    Visual = VisualMarker.Material
                };
                // Shares column 1 with the entry, so IsNumeric and IsSwitch decide which of the
                // two shows for an item; if both are true, both overlap.
                Grid.SetColumn(optionSwitch, 1);
                // With IsEnabled false, the switch only reflects IsChecked.
                optionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsChecked"));
                optionSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSwitch"));
                grid.Children.Add(optionSwitch);

                Frame rowFrame = new Frame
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
                    View = rowFrame
                };
            });
        }

        private sealed partial class ActivityCellTemplate
        {
            /// <summary>
            /// Holds the chain of objects built by the enclosing templates, most recent first; it
            /// is empty for activity rows.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// The page used for resource lookups, which is passed on to the hazard loader.
            /// </summary>
            internal AssessmentSummary root;

            /// <summary>
            /// Builds one activity card per call and returns the cell wrapping it. The card is a
            /// frame holding a stack with a header grid for the activity name and a bindable stack
            /// of hazards.
            /// </summary>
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
                // Visibility comes from ActivityName through the converter resource. If that
                // resource is missing or is not an IValueConverter, the as-cast gives null and the
                // binding runs without a converter.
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
                // The colour applies only when the resource exists and is a Color; otherwise the
                // label keeps its default colour.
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
                // BindableLayout creates one child view for each item in the card's HazardList,
                // using the template attached below.
                hazardList.SetBinding(BindableLayout.ItemsSourceProperty, "HazardList");

                // A new loader and template are made for each card, so each card's hazards get
                // their own parent chain.
                var hazardLoader = new HazardItemTemplate();
                var hazardTemplate = new DataTemplate(hazardLoader.LoadDataTemplate);
                // The new chain puts this card's five objects first and shifts the inherited chain
                // behind them. For example, an empty parentValues gives a length of 5, and an
                // inherited chain of 2 gives a length of 7 with the old entries at indexes 5 and
                // 6.
                var hazardParents = new object[parentValues.Length + 5];
                Array.Copy(parentValues, 0, hazardParents, 5, parentValues.Length);
                hazardParents[0] = hazardTemplate;
                hazardParents[1] = hazardList;
                hazardParents[2] = cardContent;
                hazardParents[3] = cardFrame;
                hazardParents[4] = activityCell;
                hazardLoader.parentValues = hazardParents;
                // root is set before the template is attached because the hazard template's
                // function calls back into the page through it.
                hazardLoader.root = root;
                BindableLayout.SetItemTemplate(hazardList, hazardTemplate);

                cardContent.Children.Add(hazardList);
                cardFrame.Content = cardContent;
                activityCell.View = cardFrame;
                return activityCell;
            }

            /// <summary>
            /// Unlike the page's own lookups, this never throws on a missing key. It checks page
            /// resources, then application resources, and otherwise returns null; it also tolerates
            /// a null page or no current application.
            /// </summary>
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

                /// <summary>
                /// Delegates to the page, so every hazard view is built by LoadHazardTemplate.
                /// </summary>
                internal object LoadDataTemplate() => root.LoadHazardTemplate();
            }
        }

        /// <summary>
        /// Checks page resources first, then the application's indexer, which throws for a key
        /// found in neither. Callers cast the result, so HigherFontSize and TextFontSize must be
        /// doubles and the colour keys must be Colors.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one hazard's view: the header grid in row 0, its action list in row 1 and a
        /// one-unit separator in row 2.
        /// </summary>
        View LoadHazardTemplate()
        {
            var rootGrid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                }
            };

            // Title and subtitle stack in the star column, the status text sits above the status
            // image in the next column, and the last column holds the attachment icon. The two
            // Auto columns size to their content and the title takes the rest.
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindStaticResource("HigherFontSize"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaxLines = 1,
                TextColor = (Color)FindStaticResource("ThemeBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleLabel.SetBinding(Label.TextProperty, "title");
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            headerGrid.Children.Add(titleLabel);

            var subtitleLabel = new Label
            {
                FontSize = (double)FindStaticResource("TextFontSize"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaxLines = 2,
                TextColor = (Color)FindStaticResource("ThemeGrayColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            subtitleLabel.SetBinding(Label.TextProperty, "subtitle");
            Grid.SetRow(subtitleLabel, 1);
            Grid.SetColumn(subtitleLabel, 0);
            headerGrid.Children.Add(subtitleLabel);

            var statusLabel = new Label
            {
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)FindStaticResource("ThemeBlackColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            statusLabel.SetBinding(Label.TextProperty, "Status");
            Grid.SetRow(statusLabel, 0);
            Grid.SetColumn(statusLabel, 1);
            headerGrid.Children.Add(statusLabel);

            var statusImage = new Image
            {
                HeightRequest = 30,
                WidthRequest = 100
            };
            statusImage.SetBinding(Image.SourceProperty, "StatusImage");
            Grid.SetRow(statusImage, 1);
            Grid.SetColumn(statusImage, 1);
            headerGrid.Children.Add(statusImage);

            var attachmentImage = new Image
            {
                HeightRequest = 30,
                Source = "AttachmentIcon.png",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 30
            };
            attachmentImage.SetBinding(VisualElement.IsVisibleProperty, "IsMediaAvailable");
            Grid.SetRow(attachmentImage, 0);
            // Spanning both rows keeps the icon to the right of both the status text and the
            // status image.
            Grid.SetRowSpan(attachmentImage, 2);
            Grid.SetColumn(attachmentImage, 2);
            headerGrid.Children.Add(attachmentImage);

            Grid.SetRow(headerGrid, 0);
            rootGrid.Children.Add(headerGrid);

            // Uneven rows are off, so every action row is 70 high whatever its content; selection
            // and separators are also turned off.
            var hazardActionList = new ListView
            {
                HasUnevenRows = false,
                RowHeight = 70,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = CreateHazardActionTemplate()
            };
            // ListView's ItemsSource property is declared on ItemsView<Cell>, so this binds the
            // list to the hazard's HazardActionList.
            hazardActionList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "HazardActionList");
            Grid.SetRow(hazardActionList, 1);
            rootGrid.Children.Add(hazardActionList);

            // No height is set here; the one-unit third row of rootGrid gives the separator its
            // height, and BackgroundColor paints it.
            var separator = new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("ThemeGrayColor")
            };
            Grid.SetRow(separator, 2);
            rootGrid.Children.Add(separator);

            return rootGrid;
        }

        /// <summary>
        /// Each action row is a tinted grid with captions in row 0 and bound values in row 1:
        /// action, due date and person in columns 0, 1 and 2.
        /// </summary>
        private DataTemplate CreateHazardActionTemplate()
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
                // Three Star columns split the width evenly after 10 padding on each side. For
                // example, 320 wide leaves 300, which gives 100 per column.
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

        /// <summary>
        /// Captions are fixed text from Constants, drawn in the gray colour.
        /// </summary>
        private void AddCaption(Grid grid, string text, int column)
        {
            var label = CreateCellLabel("ThemeGrayColor");
            label.Text = text;
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        /// <summary>
        /// Values bind to the action item, which is the row's binding context, and are drawn in the
        /// black colour.
        /// </summary>
        private void AddValue(Grid grid, string bindingPath, int column)
        {
            var label = CreateCellLabel("ThemeBlackColor");
            label.SetBinding(Label.TextProperty, new Binding(bindingPath));
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        /// <summary>
        /// Shared by captions and values. Both resources are cast directly, so TextFontSize must be
        /// a double and the colour key must be a Color.
        /// </summary>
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

        /// <summary>
        /// Uses the same page-then-application order as FindStaticResource; a key found in neither
        /// makes the application indexer throw.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        // Header row with the "User" and "Permission" columns
        private DataTemplate CreateUserPermissionHeaderTemplate()
        {
            // The 4.5, 4.5 and 1 star columns match CreateUserCell, so the headings line up with
            // the row values. With 10 stars in total, a 400-wide list gives 180, 180 and 40.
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

        /// <summary>
        /// Checks page resources first, then the application's; the cast requires a Color.
        /// </summary>
        private Color GetThemeResourceColor(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// The DataTemplate calls this for each row, so every row gets its own grid. The third
        /// column is left empty, which keeps the rows aligned with the header.
        /// </summary>
        private ViewCell CreateUserCell()
        {
            Grid grid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The fixed one-unit second row holds only the separator, which spans all three
            // columns.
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

        /// <summary>
        /// Uses the same lookup and cast as GetThemeResourceColor.
        /// </summary>
        private Color GetThemeColor(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
