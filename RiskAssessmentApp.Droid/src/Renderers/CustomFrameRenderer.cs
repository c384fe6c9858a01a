/*
 * Subclasses the Xamarin.Forms Android frame renderer, and its only override passes layout
 * straight to the base, so frames lay out and draw like the stock renderer.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RiskAssessmentApp;
using RiskAssessmentApp.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using FrameRenderer = Xamarin.Forms.Platform.Android.FrameRenderer;


namespace RiskAssessmentApp.Droid.Renderers
{
    public class CustomFrameRenderer : FrameRenderer
    {
        public CustomFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }
    }
}
