using System;
using System.Collections.Generic;
using System.Windows.Forms;
using brileZa;

namespace syroVan
{
	/// <summary>
	/// The packages the updater window lists.
	/// </summary>
	public class UIPackageItemList : List<UIPackageItem>
	{
		public UIPackageItem Find(string packageId, string version)
		{
			return Find(new GenericPackageVersionComparer<UIPackageItem>(packageId, version).compare);
		}
	}

	public delegate void cancelPressed();

	/// <summary>
	/// Makes the dialog that shows a downloaded licence; DialogResult.OK accepts it.
	/// </summary>
	public interface IEULADialogFactory
	{
		Form getDialog(string eulaFilePath);
	}

	/// <summary>
	/// Makes the progress dialog, with the callback that moves its bar and the handler of its
	/// Cancel button.
	/// </summary>
	public interface IProgressDialogFactory
	{
		Form getDialog(cancelPressed cancelHandler, out ProgressUpdateCallback progressUpdateCallback);
	}
}
