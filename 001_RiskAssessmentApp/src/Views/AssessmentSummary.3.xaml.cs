using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using RiskAssessmentApp.Helper;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.ViewModels;
using Xamarin.Essentials;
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
			Title = "Task Summary"; 
        }

        public AssessmentSummaryModel Model { get; set; }
        ObservationReportPage atachment;
        bool isEdit;

        int assessmentId;
        int ocupationalHealthId;
        int swaId;
        String assessmentUniqueId;
        int approssStatus = -1;
        Boolean iscummitCountChanged = false;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
			IsTop = false;
            if (assessmentId > 0 || ocupationalHealthId > 0 || swaId > 0)
            {

                if (assessmentId > 0)
                    Model = await DependencyService.Get<IAssessmentViewModel>().GetAssessmentSummary(assessmentId);
                else if (ocupationalHealthId > 0)
                    Model = await DependencyService.Get<IOccupationalhealthViewModel>().GetAssessmentSummary(ocupationalHealthId);
                else
                    Model = await DependencyService.Get<ISiteWalkAroundViewModel>().GetAssessmentSummary(swaId);
                BindingContext = Model;
                OnAssessmentSelected(Model.StatusId);

                if (Model.AssessmentId > 0)
                {
                    ListAssessmentHazard.ItemsSource = Model.HazardActionList;
                }
                else
                {
                    ListAssessmentHazard.ItemsSource = Model.HazardActionList;
                }
            }
            else if (approssStatus != -1)
            {
                Model = await DependencyService.Get<IUnplanedtaskViewModel>().GetUnplanedTaskSummaryData(assessmentUniqueId);
                BindingContext = Model;
                OnAssessmentSelected(Model.StatusId);
                if (Model.StatusId == 5)
                    Model.UnScheduleStatus = 1;
                OnUnplanedAssessmentSelected(Model.UnScheduleStatus);
            }
        }
		bool IsTop = false;
		protected override bool OnBackButtonPressed()
		{
			if(IsTop == true)
			{
            	return true;
			}
			else{
	            MessagingCenter.Send(this, "AssessmentValueChanged", iscummitCountChanged);
    	        return base.OnBackButtonPressed();
			}
        }

        void OnStatusImageClicked(object sender, EventArgs e)
        {
			IsTop = true;
            App.Instance.IpcHelper.StatusImageClicked(assessmentId, ocupationalHealthId, swaId);
        }

        public void OnActionSelectionChanged(object sender, EventArgs e)
        {
            IsTop = true;
            ListView lst = (ListView)sender;
            lst.SelectedItem = null;
        }

        void OnAttachmentClicked(object sender, EventArgs e)
        {
			IsTop = true;
            if (Model.IsMediaAvailable == true)
            {
                atachment = new ObservationReportPage()
                {
                    AttachmentCount = Model.OpenAttachmentCount,
                    AttachmentClosedCount = Model.AttachmentCount,
                    AssessmentId = assessmentId,
                    OhsId = ocupationalHealthId,
                    SwaId = swaId,
                    RefName = Model.RefNumber,
                    IsCommited = Model.StatusId == 4 || Model.UnScheduleStatus == 2,
                    AssessmentUniqueID = assessmentUniqueId
                };

                atachment.Disappearing += AttachmentView_PopupClosing;
                Navigation.PushAsync(atachment);
            }
        }

        private void AttachmentView_PopupClosing(object sender, EventArgs e)
        {
            iscummitCountChanged = atachment.IsAttachmentAdded;
        }

        private void OnAssessmentSelected(int statusId)
        {
            if (Model.AssessmentTypeId == (int)AssessmentType.Pts)
            {
                isEdit = true;
                assessmentUniqueId = string.Empty;

                lblTitle.Text = Model.Title;
                lblSubtitle.Text = Model.SubTitle;

                lblStatus.Text = Model.Status;
                lblStatus.TextColor = Model.StatusColor;
                imgStatus.Source = Model.StatusImage;
                if (Model.JobRefNumber != null)
                    assessRef.Text = String.Concat(Model.RefNumber + "\n" + Model.JobRefNumber);
                else
                    assessRef.Text = Model.RefNumber;
                ConvertDate.Text = "Start: " + Config.DateTimeConvert(Model.AssessDate, App.UserDateTimeFormat) + "\n" + "End: " + Config.DateTimeConvert(Model.AssessEndDate, App.UserDateTimeFormat);

                assessmentId = Model.AssessmentId;
                ocupationalHealthId = Model.OccupationalHealthId;
                swaId = Model.SkillWalkAroundId;

                // PTS screen for Un-scheduled task
                if (Model.StatusId == 10)
                {
                    BtnFirstComment.Text = Model.CollabUserName;
                    var comitsList =  DependencyService.Get<IUnplanedtaskViewModel>().GetScheduleTaskComments(Model.AssessmentId);
                    if (comitsList != null)
                    {
                        CommentsList.ItemsSource = null;
                        CommentsList.ItemsSource = comitsList;
                    }
                    else
                    {
                        CommentsList.IsVisible = false;
                    }
                }

                if (isEdit)
                {
                    ToolbarItem buttonEdit = new ToolbarItem(AppResources.EditPTS, null, EvtEditClicked)
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 1,
                        Text = AppResources.Edit
                    };
                    ToolbarItems.Add(buttonEdit);
                }
            }
        }

        void OnUnplanedAssessmentSelected(int unPlanedStatus)
        {
                assessmentUniqueId = String.Copy(Model.AssessmentUniqueID);

                lblTitle.Text = Model.Title;
                lblSubtitle.Text = Model.SubTitle;

                lblStatus.Text = Model.Status;
                lblStatus.TextColor = Model.StatusColor;
                imgStatus.Source = Model.StatusImage;
                if (Model.JobRefNumber != null)
                    assessRef.Text = String.Concat(Model.RefNumber + "\n" + Model.JobRefNumber);
                else
                    assessRef.Text = Model.RefNumber;
                
            ConvertDate.Text = "Start: " + Config.DateTimeConvert(Model.AssessDate, App.UserDateTimeFormat);

            assessmentId = Model.AssessmentId;
                ocupationalHealthId = Model.OccupationalHealthId;
                swaId = Model.SkillWalkAroundId;

                if (unPlanedStatus == 1)
                {
                    ToolbarItem buttonEdit = new ToolbarItem(AppResources.EditPTS, null, EvtEditClicked)
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 1,
                        Text = AppResources.Edit
                    };
                    ToolbarItems.Add(buttonEdit);
                }
                else
                {
                    ConvertDate.Text = "Start: " + Config.DateTimeConvert(Model.AssessDate, App.UserDateTimeFormat) + "\n" + "End: " + Config.DateTimeConvert(Model.AssessCompletedDate, App.UserDateTimeFormat);
                }
        }

        async void EvtEditClicked(object sender, EventArgs e)
        {
            IpcObj obj = new IpcObj
            {
                IsAssessmentDirty = false,
                PopupType = 15
            };

            IPCHelper.obj = obj;

            App.Instance.IpcHelper.AssessmentEditChanged(Model.AssessmentId, Model.OccupationalHealthId, Model.SkillWalkAroundId);
            await Task.Delay(1);
        }

        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        View LoadAssessmentTemplate()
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
            Grid.SetRowSpan(attachmentImage, 2);
            Grid.SetColumn(attachmentImage, 2);
            headerGrid.Children.Add(attachmentImage);

            Grid.SetRow(headerGrid, 0);
            rootGrid.Children.Add(headerGrid);

            var hazardActionList = new ListView
            {
                HasUnevenRows = false,
                RowHeight = 70,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadHazardActionTemplate)
            };
            hazardActionList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "HazardActionList");
            Grid.SetRow(hazardActionList, 1);
            rootGrid.Children.Add(hazardActionList);

            var separator = new BoxView
            {
                BackgroundColor = (Color)FindStaticResource("ThemeGrayColor")
            };
            Grid.SetRow(separator, 2);
            rootGrid.Children.Add(separator);

            return rootGrid;
        }
    }
}
