/*
 * Adds two bindable properties to Entry: a bottom-line colour defaulting to Color.Default and a
 * visibility flag defaulting to false, so no line shows unless one is set.
 */
using Xamarin.Forms;

namespace RiskAssessmentApp.CustomControls
{
    /// <summary>
    /// Entry whose platform renderer draws a bottom line in BottomLineColor when IsBottomLineVisible.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty BottomLineColorProperty =
            BindableProperty.Create(nameof(BottomLineColor), typeof(Color), typeof(CustomEntry), Color.Default);
        public static readonly BindableProperty IsBottomLineVisibleProperty =
            BindableProperty.Create(nameof(IsBottomLineVisible), typeof(bool), typeof(CustomEntry), false);

        /// <summary>
        /// The wrappers read and write the bindable store, so XAML, styles and bindings all set the
        /// same value the wrapper returns.
        /// </summary>
        public Color BottomLineColor
        {
            get { return (Color)GetValue(BottomLineColorProperty); }
            set { SetValue(BottomLineColorProperty, value); }
        }

        public bool IsBottomLineVisible
        {
            get { return (bool)GetValue(IsBottomLineVisibleProperty); }
            set { SetValue(IsBottomLineVisibleProperty, value); }
        }
    }
}
