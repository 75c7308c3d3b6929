using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace norteTec {
	/// <summary>
	/// A notification that another program asks the daemon to show as a balloon.
	/// </summary>
	public class BalloonItem {
		/// <summary>
		/// WM_COPYDATA's WParam that marks a notification for the daemon.
		/// </summary>
		public const int CopydataIdentifier = 0x7E1B;

		public string Title;
		public string Text;
		public ToolTipIcon Icon;
		public int DurationSeconds;
		public string Command;
		public string CommandArguments;
	}

	/// <summary>
	/// Reads a BalloonItem from the block that WM_COPYDATA's COPYDATASTRUCT points at: its fields in
	/// the order Title, Text, Icon (a ToolTipIcon name), DurationSeconds, Command, CommandArguments,
	/// each a UTF-16 string ended by a null character.
	/// </summary>
	public static class BalloonMessageConverter {
		[StructLayout(LayoutKind.Sequential)]
		private struct COPYDATASTRUCT {
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		public static BalloonItem ConvertMessage(IntPtr lParam) {
			COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
			string[] fields = Marshal.PtrToStringUni(data.lpData, data.cbData / 2).Split('\0');
			BalloonItem item = new BalloonItem();
			item.Title = fields[0];
			item.Text = fields[1];
			item.Icon = (ToolTipIcon)Enum.Parse(typeof(ToolTipIcon), fields[2], true);
			item.DurationSeconds = int.Parse(fields[3]);
			item.Command = fields[4];
			item.CommandArguments = fields[5];
			return item;
		}
	}
}
