/*
 * Journal entry that leads back to a plugin task by its id. Navigated is meant to be attached to a
 * Frame's Navigated event; on the first navigation it detaches itself and adds this object as a
 * back entry. Going back then calls Replay, which steps the frame back once more when it can and
 * selects the task. The task is looked up by id on each use.
 */
using System;
using System.Windows.Navigation;
using Welrano.PluginFramework;
using PelvaNia.Framework;
using System.Windows.Controls;

namespace Welrano.RCPlugin.Venue
{
    [Serializable]
    public class ReturnTaskState : CustomContentState
    {
        public ReturnTaskState(string taskId)
        {
            _taskId = taskId;
        }

        public override string JournalEntryName
        {
            get
            {
                Task task = PluginMgr.Current.TaskList[_taskId];
                return task.DisplayName;
            }
        }

        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
            if (navigationService.CanGoBack)
                navigationService.GoBack();

            Task task = PluginMgr.Current.TaskList[_taskId];
            PluginMgr.Current.SelectTask(task);
        }

        // hook up the journal back button
        public void Navigated(object sender, NavigationEventArgs e)
        {
            // remove the event handler
            (sender as Frame).Navigated -= Navigated;
            (sender as Frame).AddBackEntry(this);
        }

        string _taskId;
    }
}
