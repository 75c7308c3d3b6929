using System;
using System.IO;
using System.Drawing;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;

namespace Zentevik.velbeLio.Incubator.Utils
{
    /// <summary>
    /// Creates a uniquely named folder under the user's temp directory on construction and removes
    /// it on Dispose. Use it in a using block so the folder is cleaned up even when the caller
    /// throws.
    /// </summary>
    public class TemporaryPath : IDisposable
    {
        public delegate void OnDisposeHandler();

        /// <summary>
        /// When set, this handler replaces the default recursive delete, so the handler itself must
        /// remove the folder if that is still wanted.
        /// </summary>
        public OnDisposeHandler OnDispose;

        string pathName;

        public string PathName
        {
            get
            {
                return pathName;
            }
        }

        public TemporaryPath()
        {
            // GetRandomFileName gives an 8.3-style random name, so two instances get distinct
            // folders without checking what already exists.
            pathName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // CreateDirectory does nothing if the folder already exists, so a rare name clash
            // reuses the folder rather than throwing.
            Directory.CreateDirectory(pathName);
        }

        /// <summary>
        /// Returns the full path of a zero-length file inside the folder. An existing file with the
        /// same name is truncated to zero length.
        /// </summary>
        public string CreateEmptyFile(string fileName)
        {
            string fullPath = Path.Combine(pathName, fileName);
            // File.Create returns an open stream; the using block closes it before returning so
            // the caller can open the file again straight away.
            using (File.Create(fullPath))
            {
                return fullPath;
            }
        }

        public void Dispose()
        {
            // Dispose swallows every exception, including those from a custom OnDispose handler. A
            // folder that is still locked by an open file is therefore left behind without any
            // error.
            try
            {
                if (OnDispose != null)
                {
                    OnDispose();
                }
                else
                {
                    // The recursive flag removes files and subfolders; without it Delete throws on
                    // a non-empty folder, and that exception would be swallowed, leaving the
                    // folder in place.
                    Directory.Delete(PathName, true);
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }
    }

    public class Theme
    {
        /// <summary>
        ///    Enables or disables visual styles for a specific window and its children.
        /// </summary>
        /// <param name="hWnd">
        ///    Handle to the window whose visual styles to enable or disable.
        /// </param>
        /// <param name="pszSubAppName">
        ///    Points to a null-terminated Unicode string to use instead of the calling application's name
        ///    when looking up visual style information in the registry.
        /// </param>
        /// <param name="pszSubIdList">
        ///    Points to a null-terminated Unicode string that specifies a semicolon-separated list of
        ///    CLSID names to use instead of the class identifier (CLSID) of each control.
        /// </param>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

        /// <summary>
        ///    Retrieves the current color for the specified visual style part.
        /// </summary>
        /// <param name="hTheme">
        ///    Handle of the open theme data.
        /// </param>
        /// <param name="iPartId">
        ///    Identifier for the part of the visual style whose size is being requested. This identifier
        ///    corresponds to the iPartIdvalue passed to the DrawThemeBackgroundmethod.
        /// </param>
        /// <param name="iStateId">
        ///    Identifier for the state of the part. This identifier corresponds to the iStateId value in
        ///    DrawThemeBackground.
        /// </param>
        /// <param name="iPropId">
        ///    Identifier for the state of the visual style, which depends on the preceding two parameters
        ///    (iPartId and iStateId). For example, for a button that has the focus and default states set,
        ///    this value is something like "BFS".
        /// </param>
        /// <param name="pColor">
        ///    Receives a pointer to a COLORREF color value.
        /// </param>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        private static extern int GetThemeColor(IntPtr hTheme, int iPartId, int iStateId, int iPropId, out int pColor);

        /// <summary>
        ///    Opens the visual style data for a list of classes and returns the theme handle for the data
        ///    opened. It does not draw the theme.
        /// </summary>
        /// <param name="hWnd">
        ///    Window handle for which visual style data is being requested.
        /// </param>
        /// <param name="classList">
        ///    List of one or more semicolon-separated class names to retrieve data for. If more than one
        ///    class is given, the first valid one is used. This parameter cannot be a NULL string or an empty
        ///    string, and it cannot contain parentheses, "AND", or "NOT".
        /// </param>
        [DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenThemeData(IntPtr hWnd, string classList);

        /// <summary>
        ///    Retrieves the system-defined color with the specified color ID value.
        /// </summary>
        /// <param name="hTheme">
        ///    Handle to the theme whose color to retrieve.
        /// </param>
        /// <param name="iColorId">
        ///    Contains one of the enumeration values from uxtheme.h
        /// </param>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        private static extern int GetThemeColor(IntPtr hTheme, int iColorId);

        /// <summary>
        ///    Returns the window's theme. When themes are turned off or are unavailable, this function
        ///    returns NULL.
        /// </summary>
        /// <param name="hWnd">
        ///    Handle to an open window.
        /// </param>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        private static extern IntPtr GetWindowTheme(IntPtr hWnd);

        /// <summary>
        ///    Obtains the name of the user's currently selected color scheme and important attributes
        ///    associated with that scheme.
        /// </summary>
        /// <param name="stringThemeName">
        ///    Receives the name of the theme.
        /// </param>
        /// <param name="lengthThemeName">
        ///    Length of the stringThemeName in TCHARs.
        /// </param>
        /// <param name="stringColorName">
        ///    Receives the canonical name of the theme color scheme.
        /// </param>
        /// <param name="lengthColorName">
        ///    Length of the stringColorName in TCHARs.
        /// </param>
        /// <param name="stringSizeName">
        ///    Receives the display name (AKA size name) of the theme color scheme. Themes created prior
        ///    to Microsoft Windows XP typically do not provide a size.
        /// </param>
        /// <param name="lengthSizeName">
        ///    Length of the stringSizeName in TCHARs.
        /// </param>
        [DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int GetCurrentThemeName(StringBuilder stringThemeName, int lengthThemeName, StringBuilder 
            stringColorName, int lengthColorName, StringBuilder stringSizeName, int lengthSizeName);

        /// <summary>
        ///    Closes the visual style data for a window.
        /// </summary>
        /// <param name="hTheme">
        ///    Handle to an open theme.
        /// </param>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        private static extern int CloseThemeData(IntPtr hTheme);

        public static void setUseTheme(IntPtr hWnd)
        {
            // Applying the "Explorer" sub-app name gives the window Explorer-style visuals. Call
            // this after GetBackgroundColor, as the summary above warns.
            SetWindowTheme(hWnd, "Explorer", null);
        }

        /// <summary>
        /// Gets the background color.
        /// The API does not work properly if it is called after <see cref="setUseTheme(IntPtr)"/> has been called.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <returns></returns>
        public static Color GetBackgroundColor(IntPtr hWnd)
        {
            Color bkGroundColor;
            // The result only tells whether the "ControlPanelStyle" theme class can be opened; no
            // colour is read from the theme itself.
            IntPtr openedTheme = OpenThemeData(hWnd, "ControlPanelStyle");
            if (openedTheme == IntPtr.Zero)
            {
                // A zero handle means themes are off or the class is missing, so the classic
                // control colour is used.
                bkGroundColor = SystemColors.Control;
            }
            else
            {
                bkGroundColor = SystemColors.Window;
                // Every handle that OpenThemeData returns must be closed; this branch is the only
                // one holding a non-zero handle.
                CloseThemeData(openedTheme);
            }

            return bkGroundColor;
        }
    }

    public class FXGenController
    {
        /// <summary>
        /// Marshalled as a function pointer for EnumWindows; returning false stops the enumeration.
        /// </summary>
        private delegate bool enumWindowsCallback(IntPtr hwnd, IntPtr lParam);

        /// <summary>
        /// Send the close command to a window.
        /// </summary>
        private const int WM_CLOSE = 0x10;

        /// <summary>
        /// The user hive holds the per-user Enabled flag; the machine hive holds the install path
        /// that the installer writes.
        /// </summary>
        private const string REGISTRY_KEY_USER_CI = @"HKEY_CURRENT_USER\SOFTWARE\velbeLio\Gaming FXGen";
        private const string REGISTRY_KEY_MACHINE_CI = @"HKEY_LOCAL_MACHINE\SOFTWARE\velbeLio\Gaming FXGen";

        /// <summary>
        /// The current fx gen processes to compare against when stopping fx gen windows.
        /// </summary>
        static Process[] currentFxGenProcesses;

        /// <summary>
        ///    Enumerates all top-level windows on the screen by passing the handle
        ///    to each window, in turn, to an application-defined callback function.
        ///    EnumWindows continues until the last top-level window is enumerated or
        ///    the callback function returns FALSE.
        /// </summary>
        /// <param name="callBack">
        ///    A pointer to an application-defined callback function.
        /// </param>
        /// <param name="lParam">
        ///    An application-defined value to be passed to the callback function.
        /// </param>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumWindows(enumWindowsCallback callBack, IntPtr lParam);

        /// <summary>
        ///    Retrieves the identifier of the thread that created the specified window
        ///    and, optionally, the identifier of the process that created the window.
        /// </summary>
        /// <param name="hwnd">
        ///    Handle to the window.
        /// </param>
        /// <param name="processId">
        ///    A pointer to a variable that receives the process identifier. 
        ///    If this parameter is not NULL, GetWindowThreadProcessId copies the 
        ///    identifier of the process to the variable; otherwise, it does not.
        /// </param>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId);

        /// <summary>
        ///    Sends the specified message to a window or windows. The SendMessage function calls 
        ///    the window procedure for the specified window and does not return until the window procedure 
        ///    has processed the message.
        /// </summary>
        /// <param name="hWnd">
        ///    Handle to the window whose window procedure will receive the message.
        /// </param>
        /// <param name="msg">
        ///    Specifies the message to be sent.
        /// </param>
        /// <param name="wParam">
        ///    Specifies additional message-specific information.
        /// </param>
        /// <param name="lParam">
        ///    Specifies additional message-specific information.
        /// </param>
        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
        
        /// <summary>
        /// Callback function for the EnumWindows function, 
        /// compares all windows found against the list of processes to close.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        /// <returns>Return true to continue enumerating.</returns>
        private static bool closeFxGenWindowCallback(IntPtr hwnd, IntPtr lParam)
        {
            // Runs once per top-level window. It uses the static process list set by stopFXGen, so
            // stopFXGen calls must not overlap.
            uint processId;
            GetWindowThreadProcessId(hwnd, out processId);
            foreach (Process p in currentFxGenProcesses)
            {
                if (p.Id == processId)
                {
                    // WM_CLOSE asks the window to close itself rather than killing the process.
                    // SendMessage blocks until that window has handled the message.
                    SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    // One match is enough for this window; the loop continues with the next
                    // window.
                    break;
                }
            }

            // Always returning true makes EnumWindows visit every top-level window, so all windows
            // of every matching process receive WM_CLOSE.
            return true;
        }

        /// <summary>
        /// Hide utility constructor.
        /// </summary>
        private FXGenController()
        {
        }

        /// <summary>
        /// Returns true if FXGen V2.0 is installed.
        /// </summary>
        /// <returns></returns>
        public static bool IsFxGenAvailable()
        {
            string fxGenPath = GetFxGenExePath();
            // The empty string is the "not installed" marker from GetFxGenExePath; a value that is
            // present but wrong still counts as available.
            return !string.Empty.Equals(fxGenPath);
        }

        /// <summary>
        /// If not running the FXGen process is launched.
        /// </summary>
        /// <exception cref="System.Exception">
        /// If fxgen cannot be launched for whatever reason.
        /// </exception>
        public static void StartFXGenIfNotRunning()
        {
            string path = GetFxGenExePath();

            // Processes are matched by image name only, so any process with the same file name
            // counts as running. For example, "C:\x\fxgen.exe" matches every process named
            // "fxgen".
            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path));
            if (0 == processes.Length)
            {
                try
                {
                    // With an empty path, Process.Start throws; the exception is re-wrapped below
                    // with the path as its message.
                    Process.Start(path);
                }
                catch (System.Exception e)
                {
                    throw new System.Exception(path, e);
                }
            }
        }

        /// <summary>
        ///    Stops all FXGen V2.0 instances.
        /// </summary>
        public static void stopFXGen()
        {
            string path = GetFxGenExePath();

            // The snapshot must be taken before EnumWindows, because the callback reads this
            // field.
            currentFxGenProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path));
            EnumWindows(closeFxGenWindowCallback, IntPtr.Zero);

            // Cleared afterwards so the Process objects are not kept alive through the static
            // field.
            currentFxGenProcesses = null;
        }

        /// <summary>
        /// Gets the FXGen enabled setting from the registry, if not found returns true.
        /// </summary>
        /// <returns></returns>
        public static bool GetFxGenEnabled()
        {
            // The default of 1 is returned when the value is absent. Registry.GetValue returns
            // null only when the key itself is missing, and both cases mean enabled.
            object value = Registry.GetValue(REGISTRY_KEY_USER_CI, "Enabled", 1); //BSCBUG-1649
            if (value == null)
                return true;
            // The cast assumes a DWORD; a value stored with another type throws
            // InvalidCastException here.
            if ((int)value == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Gets the path to the FXGen executable.
        /// </summary>
        /// <returns>
        /// An empty string if FXGen is not installed or the path.
        /// </returns>
        public static string GetFxGenExePath()
        {
            // The default covers a missing value, and the null check covers a missing key or a
            // non-string value, so callers always get a string.
            string fxGenDir = Registry.GetValue(REGISTRY_KEY_MACHINE_CI, "FXGenExePath", "") as string;
            if (fxGenDir == null)
                return string.Empty;
            return fxGenDir;
        }

        /// <summary>
        /// Sets the FXGen enabled setting to the registry and starts FXGen if not running and 
        /// enabled is true.
        /// </summary>
        /// <param name="value">Value to store.</param>
        public static void SetFxGenEnabled(bool value)
        {
            // An int is stored as REG_DWORD, which matches the int cast in GetFxGenEnabled.
            Registry.SetValue(REGISTRY_KEY_USER_CI, "Enabled", value ? 1 : 0);
            // Disabling only saves the flag; it does not stop running instances, which needs
            // stopFXGen.
            if (true == value)
            {
                StartFXGenIfNotRunning();
            }
        }
    }
}
