// Stand-in for the AndroidX (AppCompat, Core) and Google Material packages: the activity base
// class, drawable look-up and the text-input layout of Material entries and pickers.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        // Every drawable of the head is a bitmap (blank placeholder PNGs).
        public static Drawable GetDrawable(Context context, int id)
        {
            return new BitmapDrawable(context.Resources, Bitmap.Blank);
        }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context)
        {
            EditText = new EditText(context);
        }

        public bool HintEnabled { get; set; }
        public string Hint { get; set; }
        public EditText EditText { get; }
    }
}
