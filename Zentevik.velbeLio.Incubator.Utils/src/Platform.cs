using System;
using System.Runtime.InteropServices;
namespace Zentevik.velbeLio.Incubator.Utils
{
    /// <summary>
    /// Static helpers for platform checks and window messages; holds no state, so members can be
    /// called from any thread without setup.
    /// </summary>
    public class Platform
    {
        /// <summary>
        ///    Sends the specified message to a window or windows. The SendMessage function calls
        ///    the window procedure for the specified window and does not return until the window procedure
        ///    has processed the message.
        /// </summary>
        /// <param name="hWnd">
        ///    Handle to the window whose window procedure will receive the message.
        /// </param>
        /// <param name="Msg">
        ///    Specifies the message to be sent.
        /// </param>
        /// <param name="wParam">
        ///    Specifies additional message-specific information.
        /// </param>
        /// <param name="lParam">
        ///    Specifies additional message-specific information.
        /// </param>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SendMessage(IntPtr hWnd, UInt32 Msg, int wParam, int lParam);

        /// <summary>
        ///    Sends the specified message to a window or windows. The SendMessage function calls
        ///    the window procedure for the specified window and does not return until the window procedure
        ///    has processed the message.
        /// </summary>
        /// <param name="hWnd">
        ///    Handle to the window whose window procedure will receive the message.
        /// </param>
        /// <param name="Msg">
        ///    Specifies the message to be sent.
        /// </param>
        /// <param name="wParam">
        ///    Specifies additional message-specific information.
        /// </param>
        /// <param name="lParam">
        ///    Specifies additional message-specific information.
        /// </param>
        [System.Runtime.InteropServices.DllImport("user32", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam);

        /// <summary>
        /// Gets a value indicating whether the operating system is Vista or
        /// greater.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if is vista or later; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsVistaOrLater
        {
            get
            {
                // Windows NT major version 6 is the first Vista kernel; later releases report 6 or
                // higher, so a plain ">=" covers them. Non-NT platforms fail the first test before
                // the version is read.
                return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                    Environment.OSVersion.Version.Major >= 6;
            }
        }
    }
}
