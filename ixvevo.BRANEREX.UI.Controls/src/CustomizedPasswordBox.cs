using System.Windows.Controls;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// Text box that shows a mask character for each character typed and keeps the password as
    /// Text. Seen as a TextBox (as the arrow-key navigator sees it), its text is the mask, which is
    /// empty exactly when the password is.
    /// </summary>
    public class CustomizedPasswordBox : TextBox
    {
        private string password = "";
        private bool masking;

        /// <summary>Undo would bring back mask characters as typed ones.</summary>
        public CustomizedPasswordBox()
        {
            IsUndoEnabled = false;
        }

        public new string Text
        {
            get { return password; }
            set
            {
                password = value ?? "";
                Mask();
            }
        }

        /// <summary>Each change of the shown text (typing, deleting, pasting) is applied to the password, then masked.</summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!masking)
            {
                foreach (TextChange change in e.Changes)
                    password = password.Remove(change.Offset, change.RemovedLength).Insert(change.Offset, base.Text.Substring(change.Offset, change.AddedLength));
                Mask();
            }
            base.OnTextChanged(e);
        }

        private void Mask()
        {
            int caret = CaretIndex;
            masking = true;
            base.Text = new string('\u25CF', password.Length);
            masking = false;
            CaretIndex = caret;
        }
    }
}
