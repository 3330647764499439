using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Welrano.PluginFramework
{
    public enum StartupKind
    {
        Prioritized,
        Lazy,
        StartupOnPluginLoad,
        StartupOnTaskLoad
    }

    public interface IReadOnlySettings
    {
        object this[string property] { get; }
    }

    public interface IReadOnlySettingsProvider
    {
        IReadOnlySettings ReadOnlySettings { get; }
    }

    /// <summary>
    /// A task a plug-in offers. PluginMgr creates its screen from TaskUIType (a TaskUI with a
    /// public parameterless constructor) when the task is selected.
    /// </summary>
    public class Task
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public string SubCategoryKey { get; set; }
        public bool NeedsAttention { get; set; }
        public Type TaskUIType { get; set; }
    }

    /// <summary>
    /// A task whose screen is embedded in the host, such as the player.
    /// </summary>
    public class EmbeddedTask : Task
    {
    }

    public class Tasks : List<Task>
    {
    }

    public class TaskList : Tasks
    {
        /// <summary>
        /// The task with the given key, or null if no plug-in declared it.
        /// </summary>
        public Task this[string key]
        {
            get { return Find(delegate(Task task) { return task.Key == key; }); }
        }
    }

    public class Category
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }

    public class CategoryList : List<Category>
    {
        /// <summary>
        /// A category exists as soon as it is asked for, so the host can name one (e.g. "Venue")
        /// before any plug-in is loaded.
        /// </summary>
        public Category this[string name]
        {
            get
            {
                Category category = Find(delegate(Category c) { return c.Name == name; });
                if (category == null)
                {
                    category = new Category();
                    category.Name = name;
                    category.DisplayName = name;
                    Add(category);
                }
                return category;
            }
        }
    }

    /// <summary>
    /// Base of a plug-in: its constructor adds the tasks it offers to Tasks; it may override the
    /// service hooks, which PluginMgr calls for every plug-in.
    /// </summary>
    public abstract class Plugin
    {
        private Tasks tasks = new Tasks();

        public Tasks Tasks
        {
            get { return tasks; }
        }

        public virtual void StartupServices(StartupKind kind)
        {
        }

        public virtual void StopServices()
        {
        }
    }

    /// <summary>
    /// The plug-in, task and category registry of PluginMgr; it uses no WPF type.
    /// </summary>
    public class PluginRegistry
    {
        private List<Plugin> plugins = new List<Plugin>();
        private TaskList taskList = new TaskList();
        private CategoryList categoryList = new CategoryList();
        private Dictionary<string, IReadOnlySettings> readOnlySettings = new Dictionary<string, IReadOnlySettings>();

        public string PluginDirectory { get; set; }

        public TaskList TaskList
        {
            get { return taskList; }
        }

        public CategoryList CategoryList
        {
            get { return categoryList; }
        }

        public Dictionary<string, IReadOnlySettings> ReadOnlySettings
        {
            get { return readOnlySettings; }
        }

        /// <summary>
        /// The program's language code, e.g. "ENU".
        /// </summary>
        public string Language
        {
            get { return SettingsAndPrefs.Settings.Language; }
        }

        public void AddPlugin(Plugin plugin)
        {
            plugins.Add(plugin);
            taskList.AddRange(plugin.Tasks);
        }

        /// <summary>
        /// Loads every assembly in PluginDirectory and adds an instance of each public, non-abstract
        /// Plugin class in it. A file that fails to load is logged and skipped.
        /// </summary>
        public void FindPlugins()
        {
            if (!Directory.Exists(PluginDirectory))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(PluginDirectory, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                    {
                        if (type.IsSubclassOf(typeof(Plugin)) && !type.IsAbstract)
                        {
                            AddPlugin((Plugin)Activator.CreateInstance(type));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Framework.UTrace.TraceOut.Error("Failed to load plugin \"{0}\"", file);
                    Framework.UTrace.TraceOut.Error(ex);
                }
            }
        }

        public void StartupServices(StartupKind kind)
        {
            foreach (Plugin plugin in plugins)
            {
                plugin.StartupServices(kind);
            }
        }

        public void StopServices()
        {
            foreach (Plugin plugin in plugins)
            {
                plugin.StopServices();
            }
        }
    }
}
