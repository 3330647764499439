/*
 * Keeps a process-wide table that maps each path to the key of the task holding it, so a task can
 * claim a path and others are refused until it is released. LockPath, UnlockPath and UnlockPaths
 * change the table, and IsPathLocked reads it. TaskStatusMap exposes the same dictionary object.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PelvaNia.Framework
{
    public class PathLocker
    {

        private static System.Collections.Generic.Dictionary<string, string> _TaskStatusMap = new Dictionary<string, string>();
        public static System.Collections.Generic.Dictionary<string, string> TaskStatusMap
        {
            get
            {
                return _TaskStatusMap;
            }
        }

        /// <summary>
        /// Grants the lock when the path is free, recording taskKey, or when taskKey already holds
        /// it. For example, A locks a path, B is then refused with lockedTaskKey "A", and A asking
        /// again succeeds without a second Add.
        /// </summary>
        public static bool LockPath(string taskKey, string path, out string lockedTaskKey)
        {
            bool lockGranted = false;

            if (IsPathLocked(path, out lockedTaskKey))
            {
                // For itself is OK
                if (lockedTaskKey.CompareTo(taskKey) == 0)
                {
                    lockGranted = true;
                }
            }
            else
            {
                // New entry
                TaskStatusMap.Add(path, taskKey);
                lockGranted = true;
            }
            return lockGranted;
        }

        public static void UnlockPath(string taskKey, string path)
        {
            // Only the holder can release a path; a different key leaves the entry untouched.
            if (TaskStatusMap.ContainsKey(path) && TaskStatusMap[path].CompareTo(taskKey) == 0)
            {
                TaskStatusMap.Remove(path);
            }
        }

        public static void UnlockPaths(string taskKey)
        {
            // Keys are gathered first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            List<string> pathToUnlock = new List<string>();

            // Look up which paths are locked by taskKey
            foreach (KeyValuePair<string, string> item in TaskStatusMap)
            {
                if (item.Value.CompareTo(taskKey) == 0)
                {
                    pathToUnlock.Add(item.Key);
                }
            }

            // Unlock them
            foreach (string entry in pathToUnlock)
            {
                TaskStatusMap.Remove(entry);
            }
        }

        public static bool IsPathLocked(string path, out string taskKey)
        {
            // taskKey is empty when the path is free.
            taskKey = String.Empty;
            bool isLocked = false;

            if (TaskStatusMap.ContainsKey(path))
            {
                isLocked = true;
                taskKey = TaskStatusMap[path];
            }
            return isLocked;
        }
    }

}
