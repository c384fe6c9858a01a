/*
 * Renders a CustomPicker on Android with the default, non-Material visual. OnElementChanged
 * centres the text and hides the underline through Clear tint mode when IsBottomLineVisible is
 * false. When IsDownArrowVisible is true, it replaces the background with a layer drawable from
 * AddPickerStyles. GetDrawable supplies that drawable's single layer, a 15-pixel copy of the
 * ic_arrowdown icon aligned to the end. Unlike the Material variant it sets no hint and does not
 * react to later property changes, so these styles are applied once per element.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using RiskAssessmentApp.CustomControls;
using RiskAssessmentApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace RiskAssessmentApp.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {

        public CustomPickerRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (Control != null)
                {
                    var picker = Element as CustomPicker;
                    Control.Gravity = GravityFlags.Center;

                    #region Bottom Line
                    if (!picker.IsBottomLineVisible)
                    {
                        Control.BackgroundTintMode = PorterDuff.Mode.Clear;
                    }
                    #region DownArrow
                    if (picker.IsDownArrowVisible)
                    {
                        // A null result from AddPickerStyles leaves the control with no background
                        // at all.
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

        public Android.Graphics.Drawables.LayerDrawable AddPickerStyles()
        {
            try
            {
                ShapeDrawable d = new ShapeDrawable();
                d.Paint.Color = Android.Graphics.Color.Rgb(245, 244, 241);
                d.SetPadding(0, 0, 0, 0);
                Android.Graphics.Drawables.Drawable[] layers = { this.GetDrawable() };
                
                Android.Graphics.Drawables.LayerDrawable layerDrawable = new Android.Graphics.Drawables.LayerDrawable(layers);
                // A 10-pixel right inset keeps the end-aligned arrow away from the edge.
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
                var drawable = ContextCompat.GetDrawable(Context, resId); // Image to read
                // Only a BitmapDrawable passes this cast; other drawable types throw, which is
                // logged and results in null.
                var bmp = ((BitmapDrawable)drawable).Bitmap; // Read from package i.e.R class

                // The fixed 15 by 15 pixel size ignores screen density.
                var reduceddrawable = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bmp, 15, 15, false));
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
