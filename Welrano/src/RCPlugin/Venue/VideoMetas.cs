/*
 * Holds a title's metadata in WPF dependency properties so views can bind to it, and Convert
 * copies a MediaManager.Metadata into a new instance. Along the way it rewrites a clock-style
 * running time into words.
 */
using System;
using System.Windows;

namespace Welrano.RCPlugin.Venue
{
    public class VideoMetas : DependencyObject
    {
        /// <summary>
        /// Each property is registered once for the type, and its value lives in the
        /// DependencyObject's store through GetValue and SetValue. Bindings are therefore told of
        /// changes, and an instance must be used on the thread that created it.
        /// </summary>
        private static readonly DependencyProperty TitleNameProperty = DependencyProperty.Register("TitleName",
                typeof(string), typeof(VideoMetas), new PropertyMetadata());
        /// <summary>
        /// Typed wrapper over the dependency property; every field below repeats this pattern.
        /// </summary>
        public string TitleName
        {
            get { return (string)GetValue(TitleNameProperty); }
            set { SetValue(TitleNameProperty, value); }
        }

        private static readonly DependencyProperty SynopsisProperty = DependencyProperty.Register("Synopsis",
        typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string Synopsis
        {
            get { return (string)GetValue(SynopsisProperty); }
            set { SetValue(SynopsisProperty, value); }
        }

        private static readonly DependencyProperty ThumbnailProperty = DependencyProperty.Register("Thumbnail",
            typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string Thumbnail
        {
            get { return (string)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        private static readonly DependencyProperty DirectorsProperty = DependencyProperty.Register("Directors",
            typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string Directors
        {
            get { return (string)GetValue(DirectorsProperty); }
            set { SetValue(DirectorsProperty, value); }
        }

        private static readonly DependencyProperty ActorsProperty = DependencyProperty.Register("Actors",
            typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string Actors
        {
            get { return (string)GetValue(ActorsProperty); }
            set { SetValue(ActorsProperty, value); }
        }

        private static readonly DependencyProperty CopyrightProperty = DependencyProperty.Register("Copyright",
        typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string Copyright
        {
            get { return (string)GetValue(CopyrightProperty); }
            set { SetValue(CopyrightProperty, value); }
        }

        private static readonly DependencyProperty RatingProperty = DependencyProperty.Register("Rating",
        typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string Rating
        {
            get { return (string)GetValue(RatingProperty); }
            set { SetValue(RatingProperty, value); }
        }

        private static readonly DependencyProperty RunTimeProperty = DependencyProperty.Register("RunTime",
        typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string RunTime
        {
            get { return (string)GetValue(RunTimeProperty); }
            set { SetValue(RunTimeProperty, value); }
        }

        private static readonly DependencyProperty TitleTypeProperty = DependencyProperty.Register("TitleType",
        typeof(string), typeof(VideoMetas), new PropertyMetadata());
        public string TitleType
        {
            get { return (string)GetValue(TitleTypeProperty); }
            set { SetValue(TitleTypeProperty, value); }
        }

        /// <summary>
        /// Every field is copied unchanged except RunTime, which may be reformatted below.
        /// </summary>
        public static VideoMetas Convert(MediaManager.Metadata meta)
        {
            VideoMetas vm = new VideoMetas();
            vm.TitleName = meta.TitleName;
            vm.Synopsis = meta.DescriptionLong;
            vm.Thumbnail = meta.BoxArt;
            vm.Actors = meta.Actors;
            vm.Directors = meta.Directors;
            vm.Copyright = meta.Copyright;
            vm.Rating = meta.MPAARating;
            vm.RunTime = meta.RunTime;
            // An eight-character value without the word "minutes" is read as "HH:MM:SS":
            // characters 0–1 are hours, 3–4 are minutes, and seconds are dropped. "02:05:30"
            // becomes "2 hours, 5 minutes." and "01:45:00" becomes "1 hour, 45 minutes."
            // Non-digits at those positions make int.Parse throw.
            if ((meta.RunTime.Contains("minutes") == false) && (meta.RunTime.Length == 8))
            {
                int hour = int.Parse(meta.RunTime.Substring(0, 2));
                int min = int.Parse(meta.RunTime.Substring(3, 2));
                string sHour = " hour, ";
                string sMin = " minutes.";
                // "hours" is plural only above one hour.
                if (hour > 1)
                {
                    sHour = " hours, ";
                }
                // Zero hours leaves out the hour part, so "00:50:00" becomes "50 minutes."
                if (hour >= 1)
                {
                    vm.RunTime = hour.ToString() + sHour + min.ToString() + sMin;
                }
                else
                {
                    vm.RunTime = min.ToString() + sMin;
                }
            }
            
            return vm;
        }
    }
}
