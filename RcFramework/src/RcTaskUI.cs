/*
 * Extends TaskUI with three view models created on first use, a TaskUIState dependency property,
 * and a rule that keeps the task's NeedsAttention flag in step with that state. In an error state
 * the task is always marked as needing attention; otherwise it follows this screen's own
 * NeedsAttention value. The TaskUIState and NeedsAttention setters each apply this rule from their
 * side, and UnlockPaths releases the task's entries in PathLocker.
 */
using System.Windows;
using Welrano.PluginFramework;


namespace PelvaNia.Framework
{
    public class RcTaskUI : TaskUI
    {
        #region RcTaskUI members

        private ProgressInfo _ProgressData;
        private ErrorInfo _ErrorData;
        private CompleteInfo _CompleteData;
        #endregion

        #region DependecyProperty
        public static DependencyProperty TaskUIStateProperty;
        static RcTaskUI()
        {
            // Registered in the static constructor with Normal as the default, so a screen starts
            // outside any error state.
            TaskUIStateProperty = DependencyProperty.Register(
                "TaskUIState", typeof(TaskUIState), typeof(RcTaskUI),
                new PropertyMetadata(TaskUIState.Normal));
        }

        #endregion
        #region Methods

        /// <summary>
        /// Created on first read and then reused, so every binding sees the same instance for this
        /// screen's lifetime.
        /// </summary>
        public ProgressInfo ProgressData
        {
            get
            {
                if (_ProgressData == null)
                {
                    _ProgressData = new ProgressInfo();
                }

                return _ProgressData;
            }
        }

        public CompleteInfo CompleteData
        {
            get
            {
                if (_CompleteData == null)
                {
                    _CompleteData = new CompleteInfo();
                }

                return _CompleteData;
            }
        }

        public ErrorInfo ErrorData
        {
            get
            {
                if (_ErrorData == null)
                {
                    _ErrorData = new ErrorInfo();
                }

                return _ErrorData;
            }
        }

        /// <summary>
        /// Does nothing until TaskInfo is set; otherwise it releases every path locked under the
        /// task's key.
        /// </summary>
        public void UnlockPaths()
        {
            if (TaskInfo != null)
            {
                PathLocker.UnlockPaths(TaskInfo.Key);
            }
        }
        #endregion

        #region Designer Support
        //
        // Summary:
        //     Method to intiailize the plugin manager for the designer.
        //
        // Parameters:
        //   newPluginToAdd:
        //     Plugin
        protected void IntializePluginMgrForDesigner(Plugin newPluginToAdd)
        {
            RcPluginMgr rcPluginMgr = new RcPluginMgr();
            rcPluginMgr.AddPlugin(newPluginToAdd);

            // Services for plugin load start before those for task load. The manager is then
            // published in the application resources under PluginMgr.PluginMgrKey.
            rcPluginMgr.StartupServices(StartupKind.StartupOnPluginLoad);
            rcPluginMgr.StartupServices(StartupKind.StartupOnTaskLoad);

            Application.Current.Resources[PluginMgr.PluginMgrKey] = rcPluginMgr;
        }
        #endregion

        #region RC Task UI Members
        public TaskUIState TaskUIState
        {
            get
            {
                return (TaskUIState)GetValue(TaskUIStateProperty);
            }
            set
            {
                // The sync runs only in this CLR wrapper; a direct SetValue on TaskUIStateProperty
                // stores the state without updating TaskInfo. For example, setting ErrorAtStart
                // marks the task, and going back to Normal while NeedsAttention is false clears
                // the mark.
                if (TaskInfo != null)
                {
                    if (value == TaskUIState.ErrorAtStart || value == TaskUIState.ErrorDuringProgress)
                    {
                        // Mark
                        TaskInfo.NeedsAttention = true;
                    }
                    else
                    {
                        TaskInfo.NeedsAttention = NeedsAttention;
                    }
                }

                SetValue(TaskUIStateProperty, value);
                NotifyPropertyChanged("TaskUIState");
            }
        }

        public override bool NeedsAttention
        {
            get
            {
                return _NeedsAttention;
            }
            set
            {
                if (TaskInfo != null)
                {
                    // Uses the state already stored, so in an error state a false value is kept
                    // locally while the task stays marked.
                    if (TaskUIState == TaskUIState.ErrorAtStart || TaskUIState == TaskUIState.ErrorDuringProgress)
                    {
                        // Mark
                        TaskInfo.NeedsAttention = true;
                    }
                    else
                    {
                        TaskInfo.NeedsAttention = value;
                    }
                }

                _NeedsAttention = value;
                NotifyPropertyChanged("NeedsAttention");
            }
        }
        #endregion
    }
}
