/*
 * Lets a view take a corner radius through an attached CornerRadius property. Changing that
 * property adds or removes a routing effect, which platform code resolves by name.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace RiskAssessmentApp.effects
{
    public class RoundCornersEffect : RoutingEffect
    {
        /// <summary>
        /// Platform effects must be exported under this group and effect name for the effect to
        /// resolve.
        /// </summary>
        public RoundCornersEffect() : base("XamarinDocs.RoundCornersEffect")
        {
        }

        /// <summary>
        /// Defaults to 0, so a view with no radius set carries no effect.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius",
                typeof(int),
                typeof(RoundCornersEffect),
                default(int),
                propertyChanged: OnCornerRadiusChanged);
        public static int GetCornerRadius(BindableObject view)
        {
            return (int)view.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(BindableObject view, int value)
        {
            view.SetValue(CornerRadiusProperty, value);
        }
        /// <summary>
        /// Bindables that are not a View are ignored. Going from 0 to 10 adds the effect; going
        /// from 10 to 20 finds it already present and adds nothing; going back to 0 removes it. A
        /// negative radius changes nothing.
        /// </summary>
        static void OnCornerRadiusChanged(BindableObject bindable,
                                      object oldValue, object newValue)
        {
            View view = bindable as View;
            if (view == null)
            {
                return;
            }

            int cornerRadius = (int)newValue;
            RoundCornersEffect roundCornersEffect = (RoundCornersEffect)view.Effects.FirstOrDefault(e => e is RoundCornersEffect);

            if (cornerRadius > 0 && roundCornersEffect == null)
            {
                view.Effects.Add(new RoundCornersEffect());
            }

            if (cornerRadius == 0 && roundCornersEffect != null)
            {
                view.Effects.Remove(roundCornersEffect);
            }
        }

    }
}
