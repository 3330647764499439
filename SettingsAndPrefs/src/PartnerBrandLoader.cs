using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace SettingsAndPrefs
{
    /// <summary>Loads the partner, brand and splash images that the logo update stores under Brand\.</summary>
    public static class PartnerBrandLoader
    {
        public static BitmapImage GetPartnerLogo(string tla)
        {
            return Load(tla + ".png");
        }

        public static BitmapImage GetBrandLogo()
        {
            return Load("PoweredBy.png");
        }

        public static BitmapImage GetSplashPng()
        {
            return Load("Splash.png");
        }

        /// <summary>Returns null when the file is missing or not an image.</summary>
        private static BitmapImage Load(string fileName)
        {
            string path = Path.Combine(Path.Combine(Settings.ApplicationDataPath, "Brand"), fileName);
            if (!File.Exists(path))
                return null;
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path);
                image.EndInit();
                return image;
            }
            catch (Exception e)
            {
                Framework.UTrace.TraceOut.Error(e);
                return null;
            }
        }
    }
}
