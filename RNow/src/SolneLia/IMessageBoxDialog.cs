namespace SolneLia
{
    /// <summary>
    /// MessageBox Dialog
    /// </summary>
    public interface IMessageBoxDialog
    {
        /// <summary>
        /// Set Title
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string title { set; }

        /// <summary>
        /// Set message text.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string messageText { set; }

        /// <summary>
        /// set Content for Ok button.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string okButtonText { set; }

        /// <summary>
        /// set cancel button text.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string cancelButtonText { set; }

        /// <summary>
        /// Show MessageBox.
        /// </summary>
        /// <returns></returns>
        bool showMessageBox();

        /// <summary>
        /// show cancel button.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        bool showCancelButton { set; }
        
        
    }
}
