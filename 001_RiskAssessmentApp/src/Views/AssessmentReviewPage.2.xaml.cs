using Xamarin.Forms;

namespace RiskAssessmentApp.Views {
    
    
    public partial class AssessmentReviewPage : global::Xamarin.Forms.ContentPage {
        
        private object LoadDataTemplate() {
			object themeBlackColor;
			if (!Resources.TryGetValue("ThemeBlackColor", out themeBlackColor))
				themeBlackColor = Application.Current.Resources["ThemeBlackColor"];

			var assessmentDataGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var col0 = new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) };
			assessmentDataGrid.ColumnDefinitions.Add(col0);
			var col1 = new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) };
			assessmentDataGrid.ColumnDefinitions.Add(col1);
			var col2 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
			assessmentDataGrid.ColumnDefinitions.Add(col2);

			var Ass_Cre_UserName = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "User",
				TextColor = (Color)themeBlackColor
			};
			Grid.SetColumn(Ass_Cre_UserName, 0);
			assessmentDataGrid.Children.Add(Ass_Cre_UserName);

			var Ass_Cre_Permission = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Text = "Permission",
				TextColor = (Color)themeBlackColor
			};
			Grid.SetColumn(Ass_Cre_Permission, 1);
			assessmentDataGrid.Children.Add(Ass_Cre_Permission);

			return assessmentDataGrid;
		}
    }
}
