using System;
using System.Collections.ObjectModel;
using PelvaNia.Framework;

namespace Welrano.PluginFramework
{
    public enum TaskUIDeactivateReason
    {
        None,
        OverlayOpening
    }

    /// <summary>
    /// The screens of the selected tasks; the host shows them through a view over this list.
    /// </summary>
    public class TaskUIList : ObservableCollection<TaskUI>
    {
        public TaskUI Find(Task task)
        {
            foreach (TaskUI taskUI in this)
            {
                if (taskUI.TaskInfo == task)
                {
                    return taskUI;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The plug-in host: the registry plus the screens of the selected tasks.
    /// </summary>
    public class PluginMgr : PluginRegistry
    {
        public const string PluginMgrKey = "PluginMgr";

        public delegate void TaskSelectedDelegate(TaskUI taskUI);

        public event TaskSelectedDelegate OnTaskSelected;

        private static PluginMgr current;
        private TaskUIList activeTaskUIList = new TaskUIList();

        public static PluginMgr Current
        {
            get
            {
                if (current == null)
                {
                    current = new PluginMgr();
                }
                return current;
            }
        }

        public TaskUIList ActiveTaskUIList
        {
            get { return activeTaskUIList; }
        }

        /// <summary>
        /// Reuses the task's active screen or creates one, then raises OnTaskSelected. A null task
        /// raises OnTaskSelected(null) and returns null.
        /// </summary>
        public TaskUI SelectTask(Task task)
        {
            TaskUI taskUI = null;
            if (task != null)
            {
                taskUI = activeTaskUIList.Find(task);
                if (taskUI == null)
                {
                    taskUI = (TaskUI)Activator.CreateInstance(task.TaskUIType);
                    taskUI.TaskInfo = task;
                    activeTaskUIList.Add(taskUI);
                }
            }
            if (OnTaskSelected != null)
            {
                OnTaskSelected(taskUI);
            }
            return taskUI;
        }

        public void UnselectTask(TaskUI taskUI)
        {
            activeTaskUIList.Remove(taskUI);
        }
    }

    public class RcPluginMgr : PluginMgr
    {
    }
}
