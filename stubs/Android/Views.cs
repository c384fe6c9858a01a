// Stand-in for Mono.Android (Android.Views, Android.Views.InputMethods, Android.Widget): the
// window whose status bar the app colours, and the native views the renderers configure.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        Center = 17,
        End = 8388613
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightStatusBar = 8192
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    public class Window
    {
        /// <summary>
        /// Created with no context, so its Resources is null; Android builds the decor view with
        /// the window's context.
        /// </summary>
        public View DecorView { get; } = new View(null);
        public Color StatusBarColor { get; private set; }
        public WindowManagerFlags Flags { get; private set; }

        /// <summary>
        /// Only stores the colour; on Android it shows only while DrawsSystemBarBackgrounds is set
        /// and TranslucentStatus is not.
        /// </summary>
        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Resources Resources => Context?.Resources;
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public Drawable Background { get; set; }
        public PorterDuff.Mode BackgroundTintMode { get; set; } = PorterDuff.Mode.SrcIn;
        public ColorStateList BackgroundTintList { get; set; }
        /// <summary>
        /// Settable here; Android's IsFocused is read-only and only reports focus.
        /// </summary>
        public bool IsFocused { get; set; }

        // Nothing is laid out natively here, so no layout change is ever raised.
        public event EventHandler<LayoutChangeEventArgs> LayoutChange
        {
            add { }
            remove { }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// Never called here; Android's ViewGroup declares it abstract and calls it on each layout
        /// pass.
        /// </summary>
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6
    }

    [Flags]
    public enum ImeFlags
    {
        NoExtractUi = 0x10000000
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public ImeAction ImeOptions { get; set; }
        public string ImeActionLabel { get; private set; }
        public Color HintTextColor { get; private set; }
        public GravityFlags Gravity { get; set; }

        /// <summary>
        /// actionId is dropped here; Android's TextView keeps it as ImeActionId beside the label.
        /// </summary>
        public void SetImeActionLabel(string label, ImeAction actionId)
        {
            ImeActionLabel = label;
        }

        public void SetHintTextColor(Color color)
        {
            HintTextColor = color;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }
    }
}
