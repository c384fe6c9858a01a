// Stand-in for Xamarin.Forms.Platform.Android and Xamarin.Forms.Material.Android: the renderer
// base classes the head derives from and the attribute that registers them. The text screen
// reads the Forms elements themselves, so these renderers are registered but not created.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer<TView, TNativeView> : ViewGroup where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Element and Control have no setter and stay null in this stub, while Android renderers
        /// set them when an element is attached and in SetNativeControl.
        /// </summary>
        public TView Element { get; }
        public TNativeView Control { get; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }
    }

    public class FrameRenderer : ViewGroup
    {
        public FrameRenderer(Context context) : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
        {
            return new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
        }
    }
}

namespace Xamarin.Forms.Material.Android
{
    using Xamarin.Forms.Platform.Android;

    public class MaterialEntryRenderer : ViewRenderer<Entry, TextInputLayout>
    {
        public MaterialEntryRenderer(Context context) : base(context)
        {
        }
    }

    public class MaterialPickerRenderer : ViewRenderer<Picker, TextInputLayout>
    {
        public MaterialPickerRenderer(Context context) : base(context)
        {
        }
    }
}
