// Stand-in for Mono.Android (Android.Graphics, Android.Graphics.Drawables): colours, bitmaps
// and the drawables the picker renderers build.
using Android.Content.Res;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color White => new Color(255, 255, 255);
        public static Color Green => new Color(0, 255, 0);

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }

    public class Bitmap
    {
        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        internal static Bitmap Blank => new Bitmap(1, 1);

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // Only the size is taken, and unlike Android, no pixels are copied or scaled from src.
            return new Bitmap(dstWidth, dstHeight);
        }
    }

    public class Paint
    {
        public Color Color { get; set; }
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            Clear = 0,
            SrcIn = 5
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();

        /// <summary>
        /// Padding is dropped in this stub, and so are layer insets below, while Android applies
        /// both when drawing.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        public Drawable[] Layers { get; }

        public void SetLayerInset(int index, int l, int t, int r, int b)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        public GravityFlags Gravity { get; set; }
    }
}
