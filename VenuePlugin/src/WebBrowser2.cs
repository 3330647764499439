/*
 * Extends the Windows Forms WebBrowser so that navigation failures reach managed code. When the
 * control builds its event sink, a COM connection point attaches an EventSink to the browser's
 * DWebBrowserEvents2 dispatch interface, and DetachSink takes it off again. EventSink turns each
 * NavigateError callback into the NavigateError event, whose arguments carry the URL and status
 * code, and passes the handler's Cancel value back to the browser. LastUrl is only stored here.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Welrano.RCPlugin.Venue
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public WebBrowserNavigateErrorEventArgs(string url, int statusCode, bool cancel)
        {
            Url = url;
            StatusCode = statusCode;
            Cancel = cancel;
        }

        public string Url { get; private set; }
        public int StatusCode { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The store pages' browser: the Windows Forms browser plus its navigation-error event and the
    /// last store page, which a refresh from the offline page returns to.
    /// </summary>
    public class WebBrowser2 : WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        public Uri LastUrl { get; set; }

        protected override void CreateSink()
        {
            base.CreateSink();
            // This runs after base.CreateSink, so ActiveXInstance already exists. The cookie is
            // kept so that DetachSink can disconnect exactly this connection.
            cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new EventSink(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                // The sink is disconnected before base.DetachSink. Setting the cookie to null
                // makes a repeated DetachSink call do nothing.
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        /// <summary>
        /// Only NavigateError is declared. Its dispatch ID is what routes that one browser event to
        /// this method.
        /// </summary>
        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface DWebBrowserEvents2
        {
            [DispId(271)]
            void NavigateError([MarshalAs(UnmanagedType.IDispatch)] object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel);
        }

        private class EventSink : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowser2 browser;

            public EventSink(WebBrowser2 browser)
            {
                this.browser = browser;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                // With no subscribers the callback simply returns, and cancel keeps the value the
                // browser passed in.
                if (browser.NavigateError != null)
                {
                    // The url and statusCode arrive boxed, so these casts unbox them. The handler
                    // starts from the browser's own cancel value.
                    WebBrowserNavigateErrorEventArgs e = new WebBrowserNavigateErrorEventArgs((string)url, (int)statusCode, cancel);
                    browser.NavigateError(browser, e);
                    // Writing through the ref parameter is how the handler's choice gets back to
                    // the browser.
                    cancel = e.Cancel;
                }
            }
        }
    }
}
