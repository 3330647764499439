/*
 * Carries a download percentage, fixed at construction and exposed read-only.
 */
using System;

namespace PelvaNia.Framework
{
    public class DownloadProgressInfo
    {
        private Int32 percentage;

        public Int32 Percentage { get { return percentage; } }

        public DownloadProgressInfo(Int32 percent)
        {
            percentage = percent;
        }
    }
}
