using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Valletra.WPF.Windows
{
    /// <summary>
    /// Window that can clip itself to a rounded rectangle. RoundedCornerRadius is the corner
    /// radius in device-independent units; an empty or zero radius leaves the window square.
    /// </summary>
    public class WindowBase : Window
    {
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse);

        [DllImport("user32.dll")]
        private static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

        public static readonly DependencyProperty RoundedCornerRadiusProperty =
            DependencyProperty.Register("RoundedCornerRadius", typeof(Size), typeof(WindowBase),
            new PropertyMetadata(new Size(0, 0), delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((WindowBase)d).ApplyRoundedCorners(); }));

        public Size RoundedCornerRadius
        {
            get { return (Size)GetValue(RoundedCornerRadiusProperty); }
            set { SetValue(RoundedCornerRadiusProperty, value); }
        }

        public WindowBase()
        {
            SizeChanged += delegate { ApplyRoundedCorners(); };
        }

        /// <summary>
        /// The region is in device pixels and is set again whenever the size changes; the window
        /// owns the region once it is set, so it is not freed here.
        /// </summary>
        private void ApplyRoundedCorners()
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            Size radius = RoundedCornerRadius;
            if (source == null || radius.IsEmpty || radius.Width <= 0 || radius.Height <= 0)
            {
                return;
            }
            Matrix toDevice = source.CompositionTarget.TransformToDevice;
            IntPtr region = CreateRoundRectRgn(0, 0, (int)(ActualWidth * toDevice.M11) + 1, (int)(ActualHeight * toDevice.M22) + 1,
                (int)(radius.Width * 2 * toDevice.M11), (int)(radius.Height * 2 * toDevice.M22));
            SetWindowRgn(source.Handle, region, true);
        }
    }
}
