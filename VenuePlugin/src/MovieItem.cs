using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Valletra.Venue.CNDownloadAPI;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// One carousel tile: the title's box art above its name. Setting Thumbnail to null drops the
    /// bitmap, which is how the store frees tiles far from the current one.
    /// </summary>
    public class MovieItem : DockPanel
    {
        private Image _image = new Image();

        public MovieItem(TitleListing titleListing)
        {
            TitleListing = titleListing;
            TextBlock name = new TextBlock();
            name.Text = titleListing.TitleName;
            name.TextWrapping = TextWrapping.Wrap;
            name.TextAlignment = TextAlignment.Center;
            SetDock(name, Dock.Bottom);
            Children.Add(name);
            _image.Stretch = Stretch.Uniform;
            Children.Add(_image);
        }

        public TitleListing TitleListing { get; private set; }

        public ImageSource Thumbnail
        {
            get { return _image.Source; }
            set { _image.Source = value; }
        }
    }
}
