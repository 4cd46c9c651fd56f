/*
 * Declares the user32 functions and constants the pager uses to list top-level windows, test their
 * state and read their title, rectangle and icon. It also declares the calls that hide, show or
 * activate those windows, a RECT layout and the EnumWindows callback type. Several handles and
 * results pass as 32-bit ints, and every import sets SetLastError to false, so
 * Marshal.GetLastWin32Error gives no detail for these calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Workspaces
{
	public class Win32
	{
        /// <summary>
        /// Sequential layout matches the native RECT field order: left, top, right, bottom.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            /// <summary>
            /// Right and bottom are exclusive edges, so left 100 and right 300 give a width of 200.
            /// </summary>
            public int Width { get { return right - left; } }
            public int Height { get { return bottom - top; } }
        }

		// WindowManager
		public const int WM_QUERYDRAGICON = 0x0037;
		/// <summary>
		/// Sent with ICON_SMALL as wParam to ask a window for its small icon handle.
		/// </summary>
		public const int WM_GETICON = 0x7F;
		public const int ICON_SMALL = 0;
		/// <summary>
		/// Declared uint to match GetWindowLong's return type; a zero result after masking means no
		/// system menu.
		/// </summary>
		public const uint WS_SYSMENU = 0x00080000; // WindowManager
		public const int GWL_STYLE = -16;
		/// <summary>
		/// GetWindow command that returns the owner; a nonzero result means the window is owned.
		/// </summary>
		public const int GW_OWNER = 4;
		/// <summary>
		/// GetClassLong index for the class's small icon, tried when WM_GETICON returns none.
		/// </summary>
		public const int GCL_HICONSM = -34;
		/// <summary>
		/// Makes SendMessageTimeout return early if the target's thread seems hung.
		/// </summary>
		public const int SMTO_ABORTIFHUNG = 0x0002;
		/// <summary>
		/// ShowWindow commands used by HideWin and ShowWin.
		/// </summary>
		public const int SW_HIDE = 0;
		public const int SW_SHOW = 5;

		// Functions

		[DllImport("user32.dll", SetLastError=false)]
		public static extern int EnumWindows(EnumWindowsProc ewp, int lParam);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern bool IsWindow(IntPtr hWnd);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern bool IsIconic(IntPtr hWnd);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern int GetWindow(IntPtr hWnd, int wCmd);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName,
			int nMaxCount);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, 
			int nMaxCount);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern uint GetWindowLong(IntPtr hWnd, int index);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern int SendMessageTimeout(IntPtr hWnd, int uMsg, int wParam, 
			int lParam, int fuFlags, int uTimeout, out int lpdwResult);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern void SwitchToThisWindow(IntPtr hWnd, int altTabActivated);

		[DllImport("user32.dll", SetLastError=false)]
		public static extern bool GetWindowRect(IntPtr hwnd, ref Rect rectangle);

		[DllImport("user32.dll", SetLastError=false)]
		public static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll", SetLastError=false)]
		public static extern int GetSystemMetrics(int nIndex);

		[DllImport("User32.dll", SetLastError=false)]
        public static extern int GetClassLong(IntPtr hWnd, int index);

		[DllImport("User32.dll", SetLastError=false)]
		public static extern int ShowWindow(IntPtr hWnd, int command);

		/// <summary>
		/// Callback for EnumWindows; returning true continues the enumeration and false stops it.
		/// </summary>
		public delegate bool EnumWindowsProc(int hWnd, int lParam);
	}
}
