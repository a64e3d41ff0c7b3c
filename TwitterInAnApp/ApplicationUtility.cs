/*
 * Where the running program lives, and whether one of its forms is the active window (taken from
 * Form.ActiveForm, which covers this program's own windows only).
 */
using System;
using System.Windows.Forms;

namespace TwitterInAnApp
{
	public static class ApplicationUtility
	{
		public static string ApplicationPath()
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}

		public static bool ApplicationIsActivated()
		{
			return Form.ActiveForm != null;
		}
	}
}
