/*
 * Renders a CustomPicker on Android when its Visual is Material, and Xamarin.Forms picks it over
 * CustomPickerRenderer only in that case. On creation it shows the picker's Title as the floating
 * hint and centres the text. It hides the underline when asked, and when the down arrow is wanted
 * it swaps the background for a layered drawable holding a shrunken arrow icon. Later property
 * changes only refresh the hint. Failures while styling the control or building the drawable are
 * printed to the console instead of being thrown.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Material.Android;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Android.Widget;
using RiskAssessmentApp.CustomControls;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS.Strictmode;
using ViewStrictMode = Android.OS.StrictMode;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(RiskAssessmentApp.Droid.Renderers.CustomMaterialPickerRenderer), new[] { typeof(VisualMarker.MaterialVisual) })]
namespace RiskAssessmentApp.Droid.Renderers
{
    public class CustomMaterialPickerRenderer : MaterialPickerRenderer
    {
       
        public CustomMaterialPickerRenderer(Context context) : base(context)
        {
        
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {

            base.OnElementChanged(e);

            try
            {
                if (Control != null)
                {
                    // The export attribute ties this renderer to CustomPicker, so the cast is
                    // expected to succeed. If it does not, the resulting exception is caught below
                    // and logged.
                    var picker = Element as CustomPicker;
                    Control.HintEnabled = true;
                    Control.Hint = picker.Title;
                    
                    Control.SetGravity(GravityFlags.Center);

                    #region Bottom Line
                    if (!picker.IsBottomLineVisible)
                    {
                        // Clear tint mode removes the drawn tint, so the underline does not show.
                        Control.BackgroundTintMode = PorterDuff.Mode.Clear;
                    }
                    #region DownArrow
                    if (picker.IsDownArrowVisible)
                    {
                        // This replaces the whole background with the arrow layer. If
                        // AddPickerStyles fails it returns null, and the control is left with no
                        // background.
                        Control.Background = AddPickerStyles();

                    }
                    #endregion
                    #endregion
                }


            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null)
            {
                // Re-applied on every property change, so an updated Title is reflected in the
                // hint.
                var picker = Element as CustomPicker;
                Control.HintEnabled = true;
                Control.Hint = picker.Title;
            }
        }


        public Android.Graphics.Drawables.LayerDrawable AddPickerStyles()
        {
            try
            {
                ShapeDrawable d = new ShapeDrawable();
                d.Paint.Color = Android.Graphics.Color.Rgb(245, 244, 241);
                d.SetPadding(0, 0, 0, 0);
                // Only the arrow bitmap goes into the layer list, so the resulting drawable has
                // that single layer.
                Android.Graphics.Drawables.Drawable[] layers = { this.GetDrawable() };

                Android.Graphics.Drawables.LayerDrawable layerDrawable = new Android.Graphics.Drawables.LayerDrawable(layers);
                // Insets layer 0 by 10 pixels on the right, which keeps the end-aligned arrow off
                // the right edge.
                layerDrawable.SetLayerInset(0, 0, 0, 10, 0);

                return layerDrawable;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return null;
            }
        }


        private Android.Graphics.Drawables.BitmapDrawable GetDrawable()
        {
            try
            {
                int resId = Resource.Drawable.ic_arrowdown;
               
                var drawable = ContextCompat.GetDrawable(Context, resId); 
                // The cast requires the resource to load as a BitmapDrawable. Any other drawable
                // type throws InvalidCastException, which is logged and turns into a null return.
                var bmp = ((BitmapDrawable)drawable).Bitmap; // Read from package i.e.R class

                // Scales the icon to a fixed 15 by 15 pixels without filtering. End gravity pins
                // it to the right of its bounds instead of stretching it.
                var reduceddrawable = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bmp,15, 15, false));
                reduceddrawable.Gravity = GravityFlags.End;

                return reduceddrawable;
            }
            catch (Exception exception)
            {

                Console.WriteLine(exception.Message);
                return null;
            }
        }
    }
}
