/*
 * Gives every plain Picker rendered with the Material visual a floating hint equal to its Title.
 * The hint is set once the control exists and again after every property change, so a changed
 * Title appears at once. CustomPicker has its own, more specific registration.
 */
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Material.Android;
using Xamarin.Forms.Platform.Android;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker>;

[assembly: ExportRenderer(typeof(Picker), typeof(RiskAssessmentApp.Droid.Renderers.TitledMaterialPickerRenderer), new[] { typeof(VisualMarker.MaterialVisual) })]
namespace RiskAssessmentApp.Droid.Renderers
{
    public class TitledMaterialPickerRenderer : MaterialPickerRenderer
    {

        public TitledMaterialPickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
            if (Element != null && Control != null)
            {
                Control.HintEnabled = true;
                Control.Hint = Element.Title;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element != null && Control != null)
            {
                Control.HintEnabled = true;
                Control.Hint = Element.Title;
            }
        }
    }
}
