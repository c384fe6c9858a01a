/*
 * Draws a page indicator made of a row of dots and a "current/total" label. Two string bindable
 * properties, two-way by default, each parse their new value into an int count and then call one
 * shared redraw routine. The redraw waits until both counts are positive, so the two properties
 * can be set in either order. Exceptions from parsing or drawing are written to the console
 * instead of propagating.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationView : ContentView
    {
        public static readonly BindableProperty NumberOfPagesProperty =
            BindableProperty.Create(propertyName: "NumberOfPages", returnType: typeof(string), declaringType: typeof(NavigationView), defaultValue: "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: NumberOfPagesPropertyChanged);
        public static readonly BindableProperty CurrentPageNumberProperty =
            BindableProperty.Create(propertyName: "CurrentPageNumber", returnType: typeof(string), declaringType: typeof(NavigationView), defaultValue: "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: CurrentPageNumberPropertyChanged);


        /// <summary>
        /// Starting at 0 keeps the redraw idle until a positive total arrives.
        /// </summary>
        public int NumberOfPagesCount { get; set; } = 0;
        public int CurrentPageNumberCount { get; set; } = 0;

        public NavigationView()
        {
            // Loads the XAML layout, which supplies slPageIndicator and lblPageOutOfTotal for the
            // redraw.
            InitializeComponent();
        }

        public int NumberOfPages { get; set; }
        private static void NumberOfPagesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var view = (NavigationView)bindable;
                // A null value leaves the previous count and the drawing unchanged.
                if (newValue is null)
                {
                    return;
                }
                else
                {
                    // A numeric string such as "5" parses. A value such as "abc" throws
                    // FormatException, which the catch logs, and the old count is kept.
                    view.NumberOfPagesCount = Convert.ToInt32(newValue);
                    CreateNavigationView(bindable);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error -" + ex.Message);
            }
        }

        public int CurrentPageNumber { get; set; }
        private static void CurrentPageNumberPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var view = (NavigationView)bindable;
                if (newValue is null)
                {
                    return;
                }
                else
                {
                    // The redraw uses whatever total is already stored, so nothing is drawn until
                    // a positive total exists.
                    view.CurrentPageNumberCount = Convert.ToInt32(newValue);
                    CreateNavigationView(bindable);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error -" + ex.Message);
            }
        }

        private static void CreateNavigationView(BindableObject bindable)
        {
            try
            {
                var view = (NavigationView)bindable;
                // A zero or negative count leaves the existing dots and label as they are.
                if (view.NumberOfPagesCount <= 0 || view.CurrentPageNumberCount <= 0)
                {
                    return;
                }

                int filledDots = view.CurrentPageNumberCount;
                // Example: current 2 of 5 gives 2 filled dots, 3 outlined dots and the label
                // "2/5". If current exceeds total, this value is negative and the outlined loop
                // adds nothing.
                int outlinedDots = view.NumberOfPagesCount - view.CurrentPageNumberCount;

                string totalText = string.Format("{0}/{1}", view.CurrentPageNumberCount, view.NumberOfPagesCount);

                // Clearing first makes each redraw replace the old dots instead of adding to them.
                view.slPageIndicator.Children.Clear();

                for (int dot = 1; dot <= filledDots; dot++)
                {
                    // Filled dots are solid white frames with corner radius 5 and padding 5.
                    Frame frame = new Frame()
                    {
                        BackgroundColor = Color.White,
                        CornerRadius = 5,
                        Padding = 5,
                    };

                    view.slPageIndicator.Children.Add(frame);
                }

                for (int dot = 1; dot <= outlinedDots; dot++)
                {
                    // Outlined dots have a transparent fill and a light border, and mark the pages
                    // after the current one.
                    Frame frame = new Frame()
                    {
                        BackgroundColor = Color.Transparent,
                        CornerRadius = 5,
                        Padding = 5,
                        BorderColor = Color.WhiteSmoke,
                    };

                    view.slPageIndicator.Children.Add(frame);
                }

                view.lblPageOutOfTotal.Text = totalText;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - " + ex.Message);
            }
        }
    }
}
