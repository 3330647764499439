namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Last page of the account wizard; its button closes the wizard without asking.
    /// </summary>
    public partial class CreateAccountView_Success : PelvaNia.Framework.DialogPage
    {
        public CreateAccountView_Success()
        {
            InitializeComponent();
        }
    }
}
