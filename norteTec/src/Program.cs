using System;
using System.Windows.Forms;

namespace norteTec {
	static class Program {
		/// <summary>
		/// The daemon lives in the notification area; its window stays invisible.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
