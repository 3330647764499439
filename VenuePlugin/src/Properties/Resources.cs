using System.Drawing;

namespace Welrano.RCPlugin.Venue.Properties
{
    internal static class Resources
    {
        /// <summary>The mark of a chosen menu item: a black dot on white.</summary>
        internal static Bitmap Dot
        {
            get
            {
                Bitmap dot = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(dot))
                {
                    g.Clear(Color.White);
                    g.FillEllipse(Brushes.Black, 5, 5, 6, 6);
                }
                return dot;
            }
        }
    }
}
