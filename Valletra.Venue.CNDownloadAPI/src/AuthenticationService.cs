// Sign-in state, account, billing and download-status calls of the download/account web service, and
// the hand-over of the server's content items to the local library (MediaService).
namespace Valletra.Venue
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading.Tasks;
    using Framework;
    using MediaManager;
    using SettingsAndPrefs;
    using Valletra.Venue.CNDownloadAPI;

    public delegate void IsSignedInChangedEventHandler(object o, IsSignedInChangedEventArgs e);

    public class IsSignedInChangedEventArgs : EventArgs
    {
        public IsSignedInChangedEventArgs(bool newValue)
        {
            NewValue = newValue;
        }

        /// <summary>
        /// The sign-in state after the change; the event is raised only when it differs from the
        /// state before.
        /// </summary>
        public bool NewValue { get; private set; }
    }

    /// <summary>
    /// Sent to the server as its integer value (0 to 3) by UpdateStatusToServer, so reordering the
    /// members changes what the server receives.
    /// </summary>
    public enum DownloadUpdateStatus
    {
        WatchAndDownload,
        DownloadFinished,
        DownloadCanceled,
        InProgress
    }

    public class AuthenticationService
    {
        private static readonly AuthenticationService instance = new AuthenticationService();
        /// <summary>
        /// One client shared by every call; its DeviceSettings header carries the current token, so
        /// all requests go out with the same sign-in.
        /// </summary>
        private static readonly DownloadAPIService downloadAPI = new DownloadAPIService();
        private bool isSignedIn;
        /// <summary>
        /// Tail of the chain of status sends; it starts as an already finished task, so the first
        /// status is sent at once.
        /// </summary>
        private static Task statusSender = Task.FromResult(0);

        public event IsSignedInChangedEventHandler IsSignedInChanged;

        public static AuthenticationService Instance
        {
            get { return instance; }
        }

        public static DownloadAPIService DownloadAPI
        {
            get { return downloadAPI; }
        }

        public bool IsSignedIn
        {
            get { return isSignedIn; }
        }

        /// <summary>
        /// Returns the server's code: 0 signed in, otherwise refused; -2 no connection, -1 other failure.
        /// </summary>
        public int SignIn(string username, string password)
        {
            try
            {
                // SetToken stores the token from a successful reply and returns the server's code,
                // or -1 when the reply is null.
                return SetToken(downloadAPI.signIn(username, password));
            }
            catch (Exception ex)
            {
                // On an exception SetToken is not reached, so the sign-in state stays as it was.
                return Fail(ex);
            }
        }

        public void SignOut()
        {
            try
            {
                downloadAPI.signOut();
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            // Runs even when the server call failed, so the local token is always dropped and
            // IsSignedInChanged fires if the user was signed in.
            SetToken(null);
        }

        /// <summary>
        /// Creates the account and signs it in. 0 is success; 1, 3, 5, 6 name the field at fault.
        /// </summary>
        public int CreateAccount(string username, string password, string firstName, string lastName, string gender, string nickname, string email)
        {
            try
            {
                // The reply is handled like a sign-in: code 0 leaves the new account signed in
                // with its token.
                return SetToken(downloadAPI.createAccount(username, password, firstName, lastName, gender, nickname, email));
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        public int SendNewsLetters(string newsletters)
        {
            try
            {
                return downloadAPI.sendNewsletters(newsletters).ResponseCode;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        /// <summary>
        /// 0 with billingInfo set when a card is on file; 1 invalid user, 2 no card, 3 denied, 4 expired.
        /// </summary>
        public int GetBillingInfo(out BillingInfo billingInfo)
        {
            billingInfo = null;
            try
            {
                BillingInfoResponse response = downloadAPI.getBillingInfo();
                billingInfo = response.BillingInfo;
                return response.ResponseCode;
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        public int SetUserBillingInfo(string ccNumber, string ccExpiry, string name, string address, string address2, string city, string state, string country, string zip, string email)
        {
            // Unlike the other calls this one has no try/catch, so network and SOAP errors reach
            // the caller instead of becoming -2 or -1.
            return downloadAPI.setBillingInfo(ccNumber, ccExpiry, name, address, address2, city, state, country, zip, email).ResponseCode;
        }

        /// <summary>
        /// Tells the server how the download of queue entry dqId goes, off the caller's thread;
        /// each status is sent after the ones made before it.
        /// </summary>
        public static void UpdateStatusToServer(int dqId, DownloadUpdateStatus status)
        {
            // Queue entry 0 and a signed-out user send nothing; the status is dropped, not kept
            // for later.
            if (dqId == 0 || !instance.IsSignedIn)
                return;
            // The lock makes reading and replacing the tail one step, so two callers cannot chain
            // onto the same task and lose their order.
            lock (downloadAPI)
                statusSender = statusSender.ContinueWith(delegate
                {
                    try
                    {
                        downloadAPI.updateDownloadStatus(dqId, (int)status);
                    }
                    catch (Exception ex)
                    {
                        // Errors are only logged; since the delegate never throws, the next send
                        // in the chain still runs.
                        Fail(ex);
                    }
                });
        }

        public void GetPortableByPass(int passId)
        {
            // Exceptions here reach the caller; a nonzero response code stores and starts nothing.
            ListDownloadsAwaitingDeliveryByDeviceResponse response = downloadAPI.getPortableByPass(passId);
            if (response.ResponseCode == 0)
            {
                StartDownload(response.ContentItems, true);
            }
        }

        /// <summary>
        /// Stores each item's pass, metadata and content in the library, then starts downloading.
        /// </summary>
        public void StartDownload(contentitem[] items, bool hasPortable)
        {
            // With null nothing happens; an empty array skips the loop but still starts the
            // download.
            if (items == null)
                return;
            foreach (contentitem item in items)
            {
                FileData file = item.Content.file;
                // The server gives no content id: one is made from pass, device, bitrate and title.
                string contentId = new Guid(item.pass.pid, (short)file.device, (short)file.bitrate, BitConverter.GetBytes((long)file.titleid)).ToString();

                Pass pass = new Pass();
                pass.PassId = item.pass.pid;
                pass.AmtofUnits = item.pass.amtofunits;
                pass.Unit = item.pass.unit;
                pass.PurchaseType = (EPurchaseType)item.pass.type;
                pass.AutoDelete = item.pass.autodelete;
                pass.RenewUrl = item.Content.renewurl;
                pass.BrowseExpireDate = item.title.titlerules.browseexpiredate;
                pass.Sku = new SkuInfo();
                pass.Sku.ContentId = contentId;
                pass.Sku.SkuId = item.pass.sku.skuid;
                pass.Sku.DqId = item.pass.sku.dqid;
                pass.Sku.LicenseUrl = item.Content.license.url;
                pass.Sku.Downloaded = DateTime.Now;
                // The content below refers to this pass by PassId and to the metadata by TitleID.
                MediaService.Instance.InsertPass(pass);

                MetaDataInfo info = item.title.metadata;
                Metadata meta = new Metadata();
                TitleType titleType;
                // Matching ignores case; an unknown or missing type leaves titleType at the enum's
                // zero value.
                Enum.TryParse(info.titletype, true, out titleType);
                meta.TitleId = item.title.titleid;
                meta.TitleType = titleType;
                meta.TitleName = info.name;
                meta.DescriptionLong = info.desclong;
                meta.MPAARating = info.rating;
                meta.RunTime = info.runtime;
                meta.Directors = info.directors;
                meta.Copyright = info.copyright;
                meta.Actors = info.actors;
                meta.BoxArt = info.boxart;
                meta.ImageFiles = new List<Metadata.ImgFile>();
                // A title with no image list gets an empty list rather than null.
                foreach (ImageInfo image in item.title.files ?? new ImageInfo[0])
                {
                    Metadata.ImgFile imgFile = new Metadata.ImgFile();
                    imgFile.Url = image.url;
                    imgFile.Sx = image.sx;
                    meta.ImageFiles.Add(imgFile);
                }
                DateTime expire;
                meta.TitleRule = new Metadata.TitleRules();
                // A missing or unreadable expiry date is stored as DateTime.MaxValue, meaning the
                // title does not expire.
                meta.TitleRule.ExpireDate = DateTime.TryParse(item.title.titlerules.expiredate, out expire) ? expire : DateTime.MaxValue;
                MediaService.Instance.InsertMetadata(meta);

                Content content = new Content();
                content.ContentID = contentId;
                content.FileName = file.filename;
                content.PassID = pass.PassId;
                content.TitleID = file.titleid;
                content.Bitrate = file.bitrate;
                content.Device = (EDevice)file.device;
                // True only for items from GetPortableByPass, marking content that has another
                // version for a portable device.
                content.HasAlternate = hasPortable;
                content.DLInfo = new Content.DownloadInfo();
                content.DLInfo.Url = file.dl.url;
                MediaService.Instance.InsertContent(content);
            }
            // Downloading starts once, after every item has been stored.
            MediaService.Instance.StartDownload();
        }

        private int SetToken(SignInResponse response)
        {
            // Only a non-null reply with code 0 counts as signed in; any other reply clears the
            // token, so a refused sign-in also ends an existing session.
            bool signedIn = response != null && response.ResponseCode == 0;
            downloadAPI.DeviceSettingsValue.AuthToken = signedIn ? response.AuthToken : null;
            // Sent in the header of every later call, whatever the sign-in outcome.
            downloadAPI.DeviceSettingsValue.DestinationUniqueID = MediaManagerSettings.AppGuid;
            if (signedIn != isSignedIn)
            {
                isSignedIn = signedIn;
                // Handlers run synchronously on the thread that signed in or out.
                if (IsSignedInChanged != null)
                    IsSignedInChanged(this, new IsSignedInChangedEventArgs(signedIn));
            }
            return response == null ? -1 : response.ResponseCode;
        }

        private static int Fail(Exception ex)
        {
            UTrace.TraceOut.Error(ex);
            // WebException, raised for connection and HTTP failures, gives -2; any other exception
            // gives -1.
            return ex is WebException ? -2 : -1;
        }
    }
}
