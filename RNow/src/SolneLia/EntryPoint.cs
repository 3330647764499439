/*
 * Starts the application on an STA thread. If the current Windows user is in the built-in Guest
 * role, an access-denied dialog is shown instead; otherwise SingleInstanceManager runs with the
 * command-line arguments.
 */
using Framework;
using System;
using System.Security.Principal;
using System.Threading;

namespace SolneLia {
  public class EntryPoint {
    [STAThread]
    public static void Main(string[] args) {
      try {
        //check for guest access
        AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
        WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
        if (principal.IsInRole(WindowsBuiltInRole.Guest)) {
          accessDeniedMsg();
          return;
        }
        SingleInstanceManager manager = new SingleInstanceManager();
        manager.Run(args);
      } catch (UnauthorizedAccessException ex) {
        UTrace.TraceOut.Error(ex);
        accessDeniedMsg();
      } catch (System.Security.SecurityException ex) {
        //guest account?
        UTrace.TraceOut.Error(ex);
        accessDeniedMsg();
      }
    }

    static void accessDeniedMsg() {
      DialogBase dlg = new DialogBase() {
        Title = "Login Access Denied",
        showCancelButton = false,
        okButtonText = "OK",
        msgAbstractText = "This application will not launch with the current user account logged in.",
        messageText = "Please log out and log back in with another user account.",
        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
      };
      dlg.ShowDialog();
    }
  }
}
