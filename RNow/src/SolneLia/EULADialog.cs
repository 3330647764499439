/*
 * Dialog that shows a license text loaded from an RTF file beside the entry executable and reports
 * whether the user accepted it. Accept and Close both end the dialog with code 0 and Don't Accept
 * ends it with 1, so callers must read Accepted rather than the end code to tell acceptance apart.
 * ViewOnly turns the dialog into a read-only viewer with a single Close button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;

namespace SolneLia
{
    public partial class EULADialog : PelvaNia.Framework.RcTaskUI
    {
        private bool _Accepted;
        private bool m_ViewOnly;

        public EULADialog()
        {
            InitializeComponent();
            string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            path += @"\ValletraNow.EULA.rtf";
            // If the file is missing, the text box keeps whatever the markup gave it and no error
            // is raised.
            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    var textRange = new TextRange(_EULAText.Document.ContentStart, _EULAText.Document.ContentEnd);
                    // Replaces the whole document content, from start to end, with the parsed RTF.
                    textRange.Load(fs, System.Windows.DataFormats.Rtf);
                }
            }
            this.KeyDown += new System.Windows.Input.KeyEventHandler(_KeyDown);
            _AcceptBtn.Focus();
        }

        void _DontAcceptBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _Accepted = false;
            PelvaNia.Framework.DialogTask.EndDialogCommand.Execute(1, this);
        }

        void _AcceptBtn_Click(object sender, RoutedEventArgs e)
        {
            _Accepted = true;
            PelvaNia.Framework.DialogTask.EndDialogCommand.Execute(0, this);
        }

        void _CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaves _Accepted untouched, so it stays false unless Accept was clicked earlier.
            PelvaNia.Framework.DialogTask.EndDialogCommand.Execute(0, this);
        }

        void _KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Key.Prior and Key.Next are the Page Up and Page Down keys. Other keys are left
                // unhandled.
                case Key.Prior:
                    _EULAText.PageUp();
                    break;

                case Key.Next:
                    _EULAText.PageDown();
                    break;

            }
        }

        public Boolean Accepted
        {
            get { return _Accepted; }
        }

        public Boolean ViewOnly
        {
            get { return m_ViewOnly; }
            set
            {
                m_ViewOnly = value;
                // Only switching this on has an effect. Setting it back to false does not bring
                // back the hidden header, question or buttons.
                if (m_ViewOnly == true)
                {
                    _HeaderText.Visibility = Visibility.Collapsed;
                    _QueryAcceptance.Visibility = Visibility.Collapsed;
                    _DontAcceptBtn.Visibility = Visibility.Collapsed;
                    _AcceptBtn.Visibility = Visibility.Collapsed;
                    _CloseBtn.Visibility = Visibility.Visible;
                    _EULAText.Height = 320;
                }
            }
        }
    }
}
