// Stand-in for the store's download/account web service (operations of the program's
// DownloadAPIService), answering from a small in-memory store. Sign-in accepts only accounts made
// through createAccount. Billing and purchase always answer unpaid: no card on file, purchase code 11.
using System;
using System.Collections.Generic;
using System.Linq;
using Valletra.Venue.CNDownloadAPI;

namespace VenueServer
{
    public class DownloadService
    {
        public class Grant
        {
            public int PassID, SkuID, TitleID, DqID, Status;
            public string User, TitleName;
            public bool Rent;
            public DateTime Granted = DateTime.Now;
        }

        Dictionary<string, string> passwords = new Dictionary<string, string>();
        Dictionary<string, string> tokens = new Dictionary<string, string>();
        List<Grant> grants = new List<Grant>();
        Dictionary<string, List<contentitem>> pollLists = new Dictionary<string, List<contentitem>>();
        int nextId = 1000;
        /// <summary>The box-art prefix of every title here: the static files hold one picture, images/boxart/(size)/p(size).jpg.</summary>
        const string BoxArt = "p";

        public string UserOf(string token)
        {
            lock (this)
            {
                string user;
                return token != null && tokens.TryGetValue(token, out user) ? user : null;
            }
        }

        public SignInResponse createAccount(string username, string password, string email)
        {
            lock (this)
            {
                if (string.IsNullOrEmpty(username) || passwords.ContainsKey(username))
                    return new SignInResponse { ResponseCode = 5 };
                if (string.IsNullOrEmpty(password))
                    return new SignInResponse { ResponseCode = 3 };
                passwords[username] = password;
            }
            return signIn(username, password);
        }

        public virtual SignInResponse signIn(string username, string password)
        {
            lock (this)
            {
                string known;
                if (username == null || !passwords.TryGetValue(username, out known) || known != password)
                    return new SignInResponse { ResponseCode = 1, ResponseMessage = "Unknown user or wrong password" };
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = username;
                return new SignInResponse { AuthToken = token };
            }
        }

        public StandardResponse signOut(string user)
        {
            lock (this)
            {
                foreach (string token in tokens.Where(t => t.Value == user).Select(t => t.Key).ToList())
                    tokens.Remove(token);
            }
            return new StandardResponse();
        }

        public StandardResponse sendNewsletters(string user)
        {
            return new StandardResponse();
        }

        public BillingInfoResponse getBillingInfo(string user)
        {
            return new BillingInfoResponse { ResponseCode = 2, ResponseMessage = "No card on file" };
        }

        public StandardResponse setBillingInfo(string user)
        {
            return new StandardResponse { ResponseCode = 3, ResponseMessage = "Card declined" };
        }

        public PPCardBalanceResponse showPrePaidCardBalance(string user)
        {
            return new PPCardBalanceResponse();
        }

        public virtual PurchaseResponse doPurchaseSavedbilling(string user, int skuId)
        {
            return new PurchaseResponse { ResponseCode = 11, ResponseMessage = "No card on file" };
        }

        /// <summary>
        /// Records a pass; nothing here calls it, since no purchase is ever paid.
        /// </summary>
        protected int AddGrant(string user, int skuId, int titleId, string titleName, bool rent)
        {
            lock (this)
            {
                grants.Add(new Grant { PassID = ++nextId, User = user, SkuID = skuId, TitleID = titleId, TitleName = titleName, Rent = rent });
                return nextId;
            }
        }

        public bool checkForPurchasedTitle(string user, int titleId)
        {
            lock (this)
                return grants.Any(g => g.User == user && g.TitleID == titleId);
        }

        public GetMyVideosResponse getMyVideos(string user, int page, int pageSize)
        {
            lock (this)
            {
                // Newest first: a refresh stops at the first title it already knows.
                List<Grant> mine = grants.Where(g => g.User == user).Reverse().ToList();
                return new GetMyVideosResponse
                {
                    TotalItems = mine.Count,
                    Titles = mine.Skip((page - 1) * pageSize).Take(pageSize).Select(g => new TitleListingPurchased
                    {
                        PassID = g.PassID,
                        TitleID = g.TitleID,
                        TitleName = g.TitleName,
                        BoxArtPrefix = BoxArt,
                        PurchaseType = g.Rent ? StreamAPIPurchaseType.rent : StreamAPIPurchaseType.Purchase,
                        AvailableProducts = new[] { new ProductListing { SkuID = g.SkuID, PurchaseType = g.Rent ? StreamAPIPurchaseType.rent : StreamAPIPurchaseType.buy, AvailableAssets = new[] { FileProfile.STANDARD } } }
                    }).ToArray()
                };
            }
        }

        public RentalExpirationResponse checkRentalExpiration(string user, int passId)
        {
            Grant g = Find(user, passId);
            if (g == null)
                return new RentalExpirationResponse { ResponseCode = 1, ResponseMessage = "No such pass" };
            return new RentalExpirationResponse { HoursRemaining = g.Rent ? Math.Max(0, 48 - (int)(DateTime.Now - g.Granted).TotalHours) : 0 };
        }

        public AssignPassToDownloadDestinationResponse queueDownload(string user, string device, string host, int passId)
        {
            Grant g = Find(user, passId);
            if (g == null)
                return new AssignPassToDownloadDestinationResponse { ResponseCode = 1, ResponseMessage = "No such pass" };
            lock (this)
            {
                g.DqID = ++nextId;
                if (!pollLists.ContainsKey(device))
                    pollLists[device] = new List<contentitem>();
                pollLists[device].Add(Item(g, host, false));
            }
            return new AssignPassToDownloadDestinationResponse { TotalDownloads = 1, TotalLicenses = 1 };
        }

        public ListDownloadsAwaitingDeliveryByDeviceResponse pollForDownloads(string user, string device)
        {
            lock (this)
            {
                List<contentitem> items;
                pollLists.TryGetValue(device, out items);
                pollLists.Remove(device);
                return new ListDownloadsAwaitingDeliveryByDeviceResponse { ContentItems = items == null ? new contentitem[0] : items.ToArray() };
            }
        }

        public ListDownloadsAwaitingDeliveryByDeviceResponse getPortableByPass(string user, string host, int passId)
        {
            Grant g = Find(user, passId);
            if (g == null)
                return new ListDownloadsAwaitingDeliveryByDeviceResponse { ResponseCode = 1, ResponseMessage = "No such pass" };
            return new ListDownloadsAwaitingDeliveryByDeviceResponse { ContentItems = new[] { Item(g, host, true) } };
        }

        public virtual StandardResponse updateDownloadStatus(string user, int dqId, int status)
        {
            lock (this)
            {
                foreach (Grant g in grants.Where(g => g.User == user && g.DqID == dqId))
                    g.Status = status;
            }
            return new StandardResponse();
        }

        public BonusAssetURLResponse getBonusAssetURL(string host, int bonusAssetId)
        {
            return new BonusAssetURLResponse { URL = string.Format("{0}/media/trailer{1}.wmv", host, bonusAssetId) };
        }

        Grant Find(string user, int passId)
        {
            lock (this)
                return grants.FirstOrDefault(g => g.User == user && g.PassID == passId);
        }

        /// <summary>
        /// The download order of one file of a pass: media /media/t(titleid)[p].wmv, box art
        /// /images/boxart/(size)/(prefix)(size).jpg.
        /// </summary>
        static contentitem Item(Grant g, string host, bool portable)
        {
            string name = string.Format("t{0}{1}.wmv", g.TitleID, portable ? "p" : "");
            return new contentitem
            {
                Content = new FileInfo
                {
                    file = new FileData { dl = new DownloadInfo { url = host + "/media/" + name }, filename = name, pid = g.PassID, bitrate = portable ? 500 : 1500, device = portable ? 8 : 1, titleid = g.TitleID },
                    license = new LicenseInfo { url = host + "/license" },
                    renewurl = host + "/renew"
                },
                pass = new PassInfo
                {
                    pid = g.PassID, amtofunits = g.Rent ? 48 : 0, unit = g.Rent ? "h" : "", type = g.Rent ? 1 : 2, autodelete = g.Rent ? 1 : 0,
                    sku = new SkuData { skuid = g.SkuID, dqid = g.DqID, title = new TitleData { titleid = g.TitleID } }
                },
                title = new TitleInfo
                {
                    titleid = g.TitleID,
                    metadata = new MetaDataInfo { titletype = "Movie", name = g.TitleName },
                    files = new[] { new ImageInfo { url = host + "/images/boxart/321/" + BoxArt, sx = "321.jpg" }, new ImageInfo { url = host + "/images/boxart/95/" + BoxArt, sx = "95.jpg" } },
                    titlerules = new TitleRulesInfo { expiredate = "", browseexpiredate = "" }
                }
            };
        }
    }
}
