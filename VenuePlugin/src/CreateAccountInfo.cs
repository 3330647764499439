using System.Collections.Generic;
using System.ComponentModel;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// What the account wizard's pages collect (their DataContext). Only Errors tells the bindings
    /// of a change; other changes are announced by the page through NotifyPropertyChanged.
    /// </summary>
    public class CreateAccountInfo : INotifyPropertyChanged
    {
        private Dictionary<string, string> errors;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Username { get; set; }
        public string Password { get; set; }
        public string EmailAddress { get; set; }
        public string Gender { get; set; }
        public string BirthYear { get; set; }
        public bool AcceptedTerms { get; set; }
        /// <summary>"True" or "False", from the news-letter check box.</summary>
        public string Newsletters { get; set; } = "False";
        public int ErrorCode { get; set; }
        public bool IsAccountCreated { get; set; }
        public bool IsSubmitted { get; set; }
        public string CCNumber { get; set; }
        public string CCExpMonth { get; set; }
        /// <summary>Four digits; the wizard sends its last two.</summary>
        public string CCExpYear { get; set; }
        public string CCName { get; set; }
        public string CCAddress { get; set; }
        public string CCAddress2 { get; set; }
        public string CCCity { get; set; }
        public string CCState { get; set; }
        public string CCZip { get; set; }

        /// <summary>Field key (Email, Username, Password, VerifyPassword, Terms) to message.</summary>
        public Dictionary<string, string> Errors
        {
            get { return errors; }
            set
            {
                errors = value;
                NotifyPropertyChanged("Errors");
            }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
