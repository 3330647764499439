/*
 * Tests plug-in discovery, flick message decoding and path locking. FrameworkTestPlugin is a
 * Plugin compiled into this test assembly. The discovery test copies the assembly into an empty
 * folder as Plugin.dll, next to a text file named Broken.dll. It then checks that FindPlugins
 * registers the plug-in's task and skips the broken file. The last test exercises the static
 * PathLocker.
 */
using System;
using System.IO;
using PelvaNia.Framework;
using Welrano.PluginFramework;
using Xunit;

namespace RNow.Tests
{
    /// <summary>Plug-in found by FrameworkTests in a copy of this assembly.</summary>
    public class FrameworkTestPlugin : Plugin
    {
        /// <summary>
        /// FindPlugins creates this plug-in, and its one EmbeddedTask is registered under the key
        /// the test looks up.
        /// </summary>
        public FrameworkTestPlugin()
        {
            Task task = new EmbeddedTask();
            task.Key = "73F095FE-9A44-4c6a-837F-BAFB27F1070B";
            task.Category = "Venue";
            Tasks.Add(task);
        }
    }

    public class FrameworkTests
    {
        [Fact]
        public void FindPluginsRegistersTheTasksOfThePluginsInTheFolder()
        {
            PluginRegistry registry = new PluginRegistry();
            // The Venue category already exists in a new registry; the test later checks that
            // FindPlugins keeps its display name and adds no second category.
            registry.CategoryList["Venue"].DisplayName = "Store";
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.Copy(typeof(FrameworkTests).Assembly.Location, Path.Combine(dir, "Plugin.dll"));
            // A file with a .dll name that is not an assembly must be skipped without breaking the
            // search.
            File.WriteAllText(Path.Combine(dir, "Broken.dll"), "not an assembly");
            registry.PluginDirectory = dir;

            registry.FindPlugins();

            Assert.IsAssignableFrom<EmbeddedTask>(registry.TaskList["73F095FE-9A44-4c6a-837F-BAFB27F1070B"]);
            // Looking up an unknown key gives null rather than throwing.
            Assert.Null(registry.TaskList["unknown"]);
            Assert.Single(registry.CategoryList);
            Assert.Equal("Store", registry.CategoryList["Venue"].DisplayName);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FlickDataFollowsTheSdkBitLayout()
        {
            // point (16,-2); data: argument 1, inking surface + shift, direction down, custom key
            FlickInfo flick = FlickHandler.TranslateMessageData(new IntPtr(unchecked((int)0xFFFE0010)), new IntPtr(0x000190C3));

            Assert.Equal(16, flick.Point.X);
            Assert.Equal(-2, flick.Point.Y);
            Assert.Equal(1, flick.Data.ActionArgument);
            Assert.Equal(FLICKDIRECTION.FLICK_DIRECTION_DOWN, flick.Data.Direction);
            Assert.Equal(FLICKACTION_COMMANDCODE.FLICKACTION_COMMANDCODE_CUSTOMKEY, flick.Data.ActionCommandCode);
            Assert.True(flick.Data.OnInkingSurface && flick.Data.ShiftModifier);
            Assert.False(flick.Data.ControlModifer || flick.Data.WinModifier);
        }

        [Fact]
        public void PathLockerKeepsAPathForItsTaskUntilThatTaskUnlocks()
        {
            string holder;
            Assert.True(PathLocker.LockPath("A", "/m/x", out holder));
            // A second task cannot lock a path that another task holds, and holder reports the
            // owner.
            Assert.False(PathLocker.LockPath("B", "/m/x", out holder));
            Assert.Equal("A", holder);
            // Unlocking by a task that does not hold the path leaves the lock in place.
            PathLocker.UnlockPath("B", "/m/x");
            Assert.True(PathLocker.IsPathLocked("/m/x", out holder));
            // UnlockPaths releases every path held by the given task.
            PathLocker.UnlockPaths("A");
            Assert.False(PathLocker.IsPathLocked("/m/x", out holder));
        }
    }
}
