using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.Helpers;
using RiskAssessmentApp.Resources;
using Rg.Plugins.Popup.Extensions;
using RiskAssessmentApp.LocalDataHandler;
using SQLite;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentReviewPage : ContentPage
    {
        public AssessmentReviewPage()
        {
            try {
                InitializeComponent();
                assessmentReviewPage = this;
                err = new ErrorFileHandler();
            }
            catch (Exception ex)
            {
                err.SentErrorLog("AssessmentReview---" + ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                if (!ConstantValues.IsAssessmentReloaded)
                {
                    ActionReloadData(true, true);
                }
                else
                {
                    if (!ConstantValues.IsFilterApplied)
                    {
                        ZeroTapSearch.Text = ConstantValues.AssessmentZeroTapSearch;
                        SetGestureRecognizer();
                        NoDataKey.IsVisible = false;
                        ZeroTapSearch.IsVisible = true;
                    }
                    else
                    {
                        txtName.Text = ConstantValues.AssessmentApplyFilter[1];
                        SetGestureRecognizer();
                        NoDataKey.IsVisible = false;
                        ZeroTapSearch.IsVisible = false;
                        btnClear.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                err.SentErrorLog("AssessmentReview---" + ex.Message);
            }
        }


        //to check if any user selected the choice of reloading the data or not
        public void ActionReloadData(bool reload, bool IsExpandedViewChaned)
        {
            try {
                if (reload)
                {
                    ViewModel.GetPrivateAssessments();
                    ConstantValues.IsAssessmentReloaded = true;
                }
                else
                {

                    if (ViewModel.CheckForPrivateUnSavedData() > 0)
                        ConstantValues.IsAssessmentReloaded = true;
                }
            }
            catch (Exception ex)
            {
                err.SentErrorLog("AssessmentReview---" + ex.Message);
            }

            if(IsExpandedViewChaned)
                Binding();
        }


        ///Preview the Assessment PDF -template
        public void ActionPreview(object sender, EventArgs e)
        {
            if (ConstantValues.SetGestures)
            {
                ConstantValues.SetGestures = false;

                var nextAssessment = (sender as StackLayout).BindingContext as Assessment;
                ConstantValues.AssessmentSurvey = nextAssessment;
                MessagingCenter.Send<ViewModel, Assessment>(ViewModel, "Action_Preview", nextAssessment);


            }
        }

       

        ///Show the revisions of the Assessment
        public void ActionShowRevision(object sender, EventArgs e)
        {
            if (ConstantValues.SetGestures)
            {
                ConstantValues.SetGestures = false;
                var nextAssessment = ((sender as StackLayout).BindingContext as Assessment);

                ViewModel.ActionShowRevision(nextAssessment);

            }

        }


      
        /// <summary>
        /// Clear Filters
        /// </summary>

        public void ActionClear()
        {
            ConstantValues.IsFilterApplied = false;
            ConstantValues.AssessmentApplyFilter = null;
            ZeroTapSearch.Text = "";
            ActionReloadData(true, false);
            ConstantValues.IsAssessmentReloaded = true;
        }

        /// <summary>
        /// Row of a user the assessment is shared with: name, permission and delete icon
        /// </summary>
        private DataTemplate CreateSharedUserTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var lblUsername = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = GetColorResource("ThemeBlackColor")
                };
                lblUsername.SetBinding(Label.TextProperty, "Username");
                Grid.SetRow(lblUsername, 0);
                Grid.SetColumn(lblUsername, 0);
                grid.Children.Add(lblUsername);

                var lblPermission = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = GetColorResource("ThemeBlackColor")
                };
                lblPermission.SetBinding(Label.TextProperty, "Permission");
                Grid.SetRow(lblPermission, 0);
                Grid.SetColumn(lblPermission, 1);
                grid.Children.Add(lblPermission);

                var imgDelete = new Image
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Source = ImageSource.FromFile("DustbinIcon.png")
                };
                var tapDelete = new TapGestureRecognizer();
                tapDelete.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeletePrivateAssessmentDataCommand", source: this));
                tapDelete.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                imgDelete.GestureRecognizers.Add(tapDelete);
                Grid.SetRow(imgDelete, 0);
                Grid.SetColumn(imgDelete, 2);
                grid.Children.Add(imgDelete);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    Color = GetColorResource("ThemeGrayColor")
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            });
        }

        private Color GetColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
