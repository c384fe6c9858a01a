/*
 * Defines a Xamarin.Forms page whose content comes from its XAML markup.
 */
using Xamarin.Forms;

namespace RiskAssessmentApp
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			// Builds the page's controls from the paired XAML file.
			InitializeComponent();
		}
	}
}
