/*
 * Runs a TwitterInAnApp form as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace TwitterInAnApp
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new TwitterInAnApp());
		}
	}
}
