/*
 * Hosts an RTF viewer in the window's root grid that shows the license agreement file from the
 * entry assembly's folder, with accept and decline buttons. Both buttons share one handler. It
 * copies the viewer's DialogResult into the Accepted flag and closes the window, so callers read
 * Accepted after the window has closed.
 */
#region Using directives

using System;
using System.IO;
using Valletra.WPF.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using PelvaNia.Framework;
using System.Reflection;
#endregion

namespace SolneLia
{
    /// <summary>
    /// Interaction logic for EULAWindow.xaml
    /// </summary>

    public partial class EULAWindow : WindowBase
    {
        bool _Accepted = false;

        public bool Accepted
        {
            get { return (_Accepted); }
        }
        public EULAWindow()
        {
            InitializeComponent();

            ViewRtfDialog dialog = new ViewRtfDialog();
            dialog.Title = FindResource("RcsEULATitle") as String;

            RoutedEventHandler OkCancelHandler = delegate(object sender, RoutedEventArgs arg)
            {
                _Accepted = dialog.DialogResult;
                this.Close();
            };
            dialog.SetOkButton(this.FindResource("RcsAccept") as String, OkCancelHandler, true, false);
            dialog.SetCancelButton(this.FindResource("RcsDecline") as String, OkCancelHandler, false, true);
            // The file name is built from the folder of the entry assembly, not the current
            // directory, so the license file must sit next to the executable.
            dialog.RtfFileName = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\ValletraNow.EULA.rtf";
            dialog.InitCommand();
            dialog.HostWindow = this;

            this._rootGrid.Children.Add(dialog);
	    }
    }
}
