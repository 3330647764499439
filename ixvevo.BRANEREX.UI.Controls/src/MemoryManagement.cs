/*
 * Trims the current process's working set through the Win32 SetProcessWorkingSetSize call.
 * RestoreMemory passes fixed sizes of 100 and 100. FlushMemory first collects garbage and waits
 * for queued finalizers, then passes -1 for both sizes. Both methods do nothing on platforms other
 * than Win32NT.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace ixvevo.BRANEREX.UI.Controls {
    #region MemoryManager 类
    /// <summary>
    /// 内存管理
    /// </summary>
    public class MemoryManagement {
        /// <summary>
        /// 相应连接函数的参数
        /// </summary>
        /// <param name="proc">application 或者 DLL文件</param>
        /// <param name="min">application最小使用内存</param>
        /// <param name="max">application最大使用内存</param>
        /// <returns>bool类型</returns>
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, IntPtr min, IntPtr max);

        /// <summary>
        /// 还原内存
        /// </summary>
        public static void RestoreMemory() {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) { // 只有Win系列支持该方法
                // 将应用程序相应工作集的最大值和最小值设置为指定值。
                // application：设置工作集大小的进程句柄。 如果句柄为空，则指定当前进程。
                // 后面参数一般为100，100
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)100, (IntPtr)100);

            }
        }

        #region 内存管理FlushMemory()
        /// <summary>
        /// 释放内存，回收垃圾，释放被不使用的Dll文件
        /// </summary>
        public static void FlushMemory() {
            // Collects, then blocks until the finalizers it queued have run, so any memory they
            // release is gone before the working set is trimmed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) { // 只有Win系列支持该方法
                // Passing -1 as both minimum and maximum asks Windows to remove as many pages as
                // it can from the working set; they are paged back in when next touched.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }
        #endregion 内存管理FlushMemory()
    }
    #endregion MemoryManager 类
}
