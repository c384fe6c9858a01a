/*
 * Adds two bindable flags to Picker, one for a bottom line and one for a down arrow. Both default
 * to false, so neither shows unless set.
 */
using Xamarin.Forms;

namespace RiskAssessmentApp.CustomControls
{
    /// <summary>
    /// Picker whose platform renderer shows a bottom line and a down arrow when asked.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty IsBottomLineVisibleProperty =
            BindableProperty.Create(nameof(IsBottomLineVisible), typeof(bool), typeof(CustomPicker), false);
        public static readonly BindableProperty IsDownArrowVisibleProperty =
            BindableProperty.Create(nameof(IsDownArrowVisible), typeof(bool), typeof(CustomPicker), false);

        /// <summary>
        /// Each wrapper reads and writes its bindable property, so a value set from XAML, a style
        /// or a binding is the one returned here.
        /// </summary>
        public bool IsBottomLineVisible
        {
            get { return (bool)GetValue(IsBottomLineVisibleProperty); }
            set { SetValue(IsBottomLineVisibleProperty, value); }
        }

        public bool IsDownArrowVisible
        {
            get { return (bool)GetValue(IsDownArrowVisibleProperty); }
            set { SetValue(IsDownArrowVisibleProperty, value); }
        }
    }
}
