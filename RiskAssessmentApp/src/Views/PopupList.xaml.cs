/*
 * Popup page that builds its compiled XAML layout on construction, writing any load error to the
 * console instead of throwing.
 */
using System;

using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupList : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopupList()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Only the exception message is written, and the page is still returned to the
                // caller.
                System.Console.WriteLine("Error - " + ex.Message);
            }
        }
    }
}
