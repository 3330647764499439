using System;
using Welrano.PluginFramework;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// The plug-in PluginMgr.FindPlugins finds in VenuePlugin.dll: the "Venue" tasks under the keys
    /// the main window selects.
    /// </summary>
    public class VenueTaskPlugin : Plugin
    {
        public const string StoreKey = "C4ABD52B-DF87-46d4-823F-3CC79D56DBC1";
        public const string TVShowKey = "E3AAF5C4-0D5F-4566-9EF8-271D0860B752";
        public const string LibraryKey = "9F7A02A8-293D-428d-B24C-D57C3AFBB2D1";
        public const string PlayerKey = "73F095FE-9A44-4c6a-837F-BAFB27F1070B";
        public const string SignInKey = "F7C54879-D094-4679-B46A-2082E8ED1D2E";
        /// <summary>The in-program web page browser; no tab selects it.</summary>
        public const string BrowserKey = "5B0C7E2A-6F43-4B8E-9D21-3A7F1C0E8B64";

        public VenueTaskPlugin()
        {
            // The web store: ActivateCommand brings it the store URL.
            AddTask(new Task(), StoreKey, "Store", null, typeof(VenueStore));
            // The catalogue store (browse, search, detail and TV detail pages).
            AddTask(new Task(), TVShowKey, "TV Shows", null, typeof(MovieStore));
            AddTask(new Task(), BrowserKey, "Browser", null, typeof(VenueBrowser));
            // The library: local and cloud titles (MMTaskUI, over Videos).
            AddTask(new Task(), LibraryKey, "Library", null, typeof(MMTaskUI));
            // The player; the host finds it by the name "Player".
            AddTask(new EmbeddedTask(), PlayerKey, "Player", null, typeof(VenuePlugin.VenuePlayer));
            AddTask(new Task(), SignInKey, "Sign In", "Dialogs", typeof(VenueSignIn));
        }

        private void AddTask(Task task, string key, string displayName, string subCategoryKey, Type taskUIType)
        {
            task.Key = key;
            task.DisplayName = displayName;
            task.Category = "Venue";
            task.SubCategoryKey = subCategoryKey;
            task.TaskUIType = taskUIType;
            Tasks.Add(task);
        }
    }
}
