/*
 * Draws a row of five star buttons; a click sets Rating, which redraws the stars and raises
 * RatingChanged.
 */
using System;
using System.Windows.Controls;

namespace EvriNia.Routes
{
    /// <summary>
    /// Five stars to rate a route: a click on a star gives its number of stars.
    /// </summary>
    public class RatingPanel : StackPanel
    {
        private int _rating;

        public RatingPanel()
        {
            Orientation = Orientation.Horizontal;
            for (int i = 1; i <= 5; i++)
            {
                // Each star's handler captures its own copy of the loop value, so star 3 always
                // sets Rating to 3.
                int stars = i;
                Button star = new Button { Content = "☆", FontSize = 20, Padding = new System.Windows.Thickness(4, 0, 4, 0) };
                star.Click += (s, e) => Rating = stars;
                Children.Add(star);
            }
        }

        public int Rating
        {
            get { return _rating; }
            set
            {
                _rating = value;
                // Stars below the value are filled: 3 fills the first three, 0 clears them all,
                // and 7 fills all five.
                for (int i = 0; i < Children.Count; i++)
                    ((Button)Children[i]).Content = i < value ? "★" : "☆";
                // Raised on every set, even when the same star is clicked again.
                RatingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler RatingChanged;
    }
}
