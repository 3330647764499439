/*
 * Shows the contents of an RTF file in the _RtfText control inside a dialog with up to two
 * configurable buttons. Callers assign RtfFileName to load the text, then call SetOkButton and
 * optionally SetCancelButton to label, wire and reveal the buttons. _BtnClickEvent records which
 * button was pressed in m_dialogResult, which DialogResult reads back.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SolneLia
{
    /// <summary>
    /// Interaction logic for ViewRtfDialog.xaml
    /// </summary>
    public partial class ViewRtfDialog : PelvaNia.Framework.DialogTask
    {
        /// <summary>
        /// Starts false, so the result stays false unless the Ok button is clicked.
        /// </summary>
        bool m_dialogResult = false;
        public bool DialogResult { get { return m_dialogResult; } }
        // Constructor
        public ViewRtfDialog()
        {
            InitializeComponent();
        }
        // Set the content of RtfText based on the input
        public string RtfFileName
        {
            set
            {
                string fileName = value;
                // A path that does not exist is skipped silently, leaving the current text in
                // place.
                if (File.Exists(fileName))
                {                    
                    using (FileStream fs = File.OpenRead(fileName))
                    {
                        // The range spans the whole document, so Load replaces all existing
                        // content rather than appending to it.
                        TextRange textRange = new TextRange(_RtfText.Document.ContentStart, _RtfText.Document.ContentEnd);
                        textRange.Load(fs, DataFormats.Rtf);
                    }
                }
            }
        }
        // Special treatments for PageUp and PageDown keys
        private void _KeyDown( object sender, KeyEventArgs e )
        {
            // Only these two keys are acted on; others pass through, and the event is not marked
            // handled.
            switch(e.Key)
            {
            case Key.PageDown: _RtfText.PageDown(); break;
            case Key.PageUp: _RtfText.PageUp(); break;
            }
        }
        
        // one button - one Ok button
        public void SetOkButton(string buttonText, System.Windows.RoutedEventHandler handler, bool isDefault, bool isCancel)
        {
            _OkBtn.Content = buttonText;
            // Without a handler the button falls back to ending the dialog; handlers are added
            // with +=, so repeated calls make one click run each of them.
            if (handler == null)
            {
                _OkBtn.Click += DefaultOkButtonEvent;
            }
            else
            {
                _OkBtn.Click += handler;
            }
            _OkBtn.IsDefault = isDefault;
            _OkBtn.IsCancel = isCancel;
            _OkBtn.Visibility = Visibility.Visible;
        }

        // two buttons - one  Ok button and one cancel button
        public void SetCancelButton(string buttonText, System.Windows.RoutedEventHandler handler, bool isDefault, bool isCancel)
        {
            _CancelBtn.Content = buttonText;
            // Unlike the Ok button, a null handler here attaches nothing extra.
            if (handler != null)
            {
                _CancelBtn.Click += handler;
            }
            _CancelBtn.IsDefault = isDefault;
            _CancelBtn.IsCancel = isCancel;
            _CancelBtn.Visibility = Visibility.Visible;
        }

        private void DefaultOkButtonEvent(object sender, RoutedEventArgs e)
        {
            EndDialogCommand.Execute(0, this);
        }

        private void _BtnClickEvent(object sender, RoutedEventArgs e)
        {
            if (sender == _OkBtn)
            {
                m_dialogResult = true;
            }
            else if (sender == _CancelBtn)
            {
                m_dialogResult = false;
            }
        }
    }
}
