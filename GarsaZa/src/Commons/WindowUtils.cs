using System;
using System.Windows;
using System.Windows.Interop;

namespace GarsaZa.Commons
{
    /// <summary>
    /// Keeps the main window's handle, made on the UI thread, for the engine's thread.
    /// </summary>
    public static class WindowUtils
    {
        private static IntPtr m_WindowHandle;

        public static void SetWindowHandle(Window window)
        {
            m_WindowHandle = new WindowInteropHelper(window).EnsureHandle();
        }

        public static IntPtr GetWindowHandle()
        {
            return m_WindowHandle;
        }
    }
}
