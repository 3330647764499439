/*
 * Carries a download's progress as an integer percentage, fixed at construction and read through
 * Percentage.
 */
namespace MediaManager
{
    public class DownloadProgressInfo
    {
        private int percentage;

        public int Percentage
        {
            get { return percentage; }
        }

        public DownloadProgressInfo(int percent)
        {
            this.percentage = percent;
        }
    }
}
