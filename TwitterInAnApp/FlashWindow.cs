/*
 * Flashes a form's caption and taskbar button until the form comes to the front, through user32's
 * FlashWindowEx. Where that entry point is missing, as under Mono, it returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TwitterInAnApp
{
	public static class FlashWindow
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct FLASHWINFO
		{
			public uint cbSize;
			public IntPtr hwnd;
			public uint dwFlags;
			public uint uCount;
			public uint dwTimeout;
		}

		// Flash both the caption and the taskbar button, until the window comes to the foreground
		private const uint FLASHW_ALL = 3;
		private const uint FLASHW_TIMERNOFG = 12;

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

		public static bool Flash(Form form)
		{
			FLASHWINFO info = new FLASHWINFO();
			info.cbSize = Convert.ToUInt32(Marshal.SizeOf(info));
			info.hwnd = form.Handle;
			info.dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG;
			info.uCount = uint.MaxValue;
			info.dwTimeout = 0;

			try
			{
				return FlashWindowEx(ref info);
			}
			catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
			{
				// No FlashWindowEx here (Mono binds user32 to its own library): nothing flashes
				return false;
			}
		}
	}
}
