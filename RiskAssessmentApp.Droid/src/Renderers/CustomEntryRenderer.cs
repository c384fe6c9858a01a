/*
 * Renders a CustomEntry on Android when it uses the Material visual, and adjusts the keyboard
 * action key and the underline beneath the text field. OnElementChanged stores the element in a
 * field and applies the return key. It then either hooks layout changes to tint the underline or
 * clears the underline. OnElementPropertyChanged repeats the return-key setup and the underline
 * handling on every property change. The layout handler and the property handler both read the
 * stored field, so they depend on OnElementChanged having run first.
 */
using Android;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Android.Material.TextField;
using RiskAssessmentApp.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Material.Android;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(RiskAssessmentApp.Droid.Renderers.CustomEntryRenderer), new[] { typeof(VisualMarker.MaterialVisual) })]
namespace RiskAssessmentApp.Droid.Renderers
{
    public class CustomEntryRenderer : MaterialEntryRenderer
    {
        /// <summary>
        /// Set in OnElementChanged and read later by both handlers; it stays null if the element is
        /// not a CustomEntry.
        /// </summary>
        CustomEntry element;

        public CustomEntryRenderer(Context context) : base(context)
        { }


        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                element = this.Element as CustomEntry;

                SetReturnType(element);

                #region Bottom Line
                if (element.IsBottomLineVisible)
                {
                    // Each layout pass of the inner EditText re-applies the underline colour while
                    // it has focus; see EditText_LayoutChange.
                    Control.EditText.LayoutChange += EditText_LayoutChange;
                }
                else
                {
                    // Clear tint mode wipes the drawn background, so the underline disappears
                    // without replacing the drawable.
                    Control.EditText.BackgroundTintMode = PorterDuff.Mode.Clear;
                }
                #endregion
                // Disabled entries show their placeholder in green. This check runs only here, so
                // changing IsEnabled later does not alter the hint colour.
                if (!element.IsEnabled)
                {
                    Control.EditText.SetHintTextColor(Android.Graphics.Color.Green);
                }

            }
        }

        /// <summary>
        /// Sets the keyboard look and return type of the entry field
        /// </summary>
        /// <param name="entry"></param>
        public void SetReturnType(CustomEntry entry)
        {
            // Any value other than Go, Next, Send or Search falls to Done, and that includes
            // Default. NoExtractUi is OR-ed into every case to ask the keyboard not to switch to
            // full-screen extract mode in landscape. The label sets the text shown on the action
            // key.
            switch (entry.ReturnType)
            {
                case ReturnType.Go:
                    Control.EditText.ImeOptions = ImeAction.Go | (ImeAction)ImeFlags.NoExtractUi;
                    Control.EditText.SetImeActionLabel("Go", ImeAction.Go);
                    break;
                case ReturnType.Next:
                    Control.EditText.ImeOptions = ImeAction.Next | (ImeAction)ImeFlags.NoExtractUi;
                    Control.EditText.SetImeActionLabel("Next", ImeAction.Next);
                    break;
                case ReturnType.Send:
                    Control.EditText.ImeOptions = ImeAction.Send | (ImeAction)ImeFlags.NoExtractUi;
                    Control.EditText.SetImeActionLabel("Send", ImeAction.Send);
                    break;
                case ReturnType.Search:
                    Control.EditText.ImeOptions = ImeAction.Search | (ImeAction)ImeFlags.NoExtractUi;
                    Control.EditText.SetImeActionLabel("Search", ImeAction.Search);
                    break;
                default:
                    Control.EditText.ImeOptions = ImeAction.Done | (ImeAction)ImeFlags.NoExtractUi;
                    Control.EditText.SetImeActionLabel("Done", ImeAction.Done);
                    break;

            }
        }

        /// <summary>
        /// Bottom Line Color Change when focused
        /// </summary>
        void EditText_LayoutChange(object sender, Android.Views.View.LayoutChangeEventArgs e)
        {
            // This fires on every layout change, so the tint is set repeatedly. The focus check
            // limits it to the focused state.
            if (Control != null && Control.EditText.IsFocused)
                Control.EditText.BackgroundTintList = ColorStateList.ValueOf(element.BottomLineColor.ToAndroid());
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null)
            {
                // Called for every property change, so a new ReturnType takes effect without
                // recreating the renderer.
                SetReturnType(element);
                #region Bottom Line
                if (element.IsBottomLineVisible)
                {
                    // Names are upper-cased before comparing, so only an IsFocused change gets
                    // past this check. When focus has just been lost, the underline is set to
                    // BottomLineColor, the same colour the layout handler applies while the entry
                    // is focused.
                    if (e.PropertyName.ToUpper() == "ISFOCUSED")
                    {
                        if (!Control.EditText.IsFocused)
                            Control.EditText.BackgroundTintList = ColorStateList.ValueOf(element.BottomLineColor.ToAndroid());
                    }
                }
                else
                {
                    // With the line hidden, the background drawable is dropped on each property
                    // change. Any exception is written to the console and otherwise ignored.
                    try
                    {
                        Control.EditText.Background = null;
                    }
                    catch (System.Exception exception)
                    {
                        System.Console.WriteLine(exception.Message);
                    }

                }
                #endregion
            }
        }
    }
}
