/*
 * Page that shows the Terms of Service from an RTF file in the entry assembly's folder and
 * navigates back on a close command. If the file does not exist the text box keeps whatever the
 * markup gave it, and no error is shown.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows;
using System.Windows.Navigation;
using System.Reflection;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Interaction logic for TermsOfServiceView.xaml
    /// </summary>
    public partial class TermsOfServiceView : Page
    {
        public TermsOfServiceView()
        {
            InitializeComponent();

	    	// Load the contents of the rtf into the text box
            string filename = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\" + @"Terms of Service.rtf";
		    if (File.Exists(filename))
		    {
                using (FileStream fstream = File.OpenRead(filename))
		        {
			        // The range spans the whole document, so loading replaces any existing content
			        // rather than appending to it.
			        TextRange textrange = new TextRange(_text.Document.ContentStart, _text.Document.ContentEnd);
			        textrange.Load(fstream, DataFormats.Rtf);
		        }
	        }
        }

        // handle a close request
        private void OnClose(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationService navigationService = NavigationService.GetNavigationService(this);
            navigationService.GoBack();
        }
    }
}
