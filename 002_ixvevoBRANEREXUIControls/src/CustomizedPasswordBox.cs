using System.Windows.Controls;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// Wraps the sealed PasswordBox so the password can be read and set as Text.
    /// </summary>
    public class CustomizedPasswordBox : UserControl
    {
        private PasswordBox box = new PasswordBox();

        public CustomizedPasswordBox()
        {
            Content = box;
        }

        public string Text
        {
            get { return box.Password; }
            set { box.Password = value; }
        }

        public new bool Focus()
        {
            return box.Focus();
        }
    }
}
