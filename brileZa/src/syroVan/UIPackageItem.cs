using System;
using brileZa;

namespace syroVan
{
    /// <summary>
    /// contains helper elements for the UpdaterForm UI.  By rolling this in with the package, things like
    /// <see cref="IsSelected"/> are easily doable without nuking the core assembly with UI calls.
    /// </summary>
    public class UIPackageItem : AvailablePackage
    {
        /// <summary>
        /// A flag for the UI to mark which packages have been selected to install.
        /// </summary>
        private bool m_IsSelected;
        /// <summary>
        /// gets or sets a value indicating whether this package has been selected for install by the user of the
        /// updater.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }
		/// <summary>
		/// Initializes a new instance of the <see cref="UIPackageItem"/> class.
		/// </summary>
		/// <param name="package">The package.</param>
		/// <param name="selected">Whether the package starts out selected.</param>
		public UIPackageItem(AvailablePackage package,bool selected) : base(package)
		{
            m_IsSelected = selected;
        }
        /// <summary>
        /// override to include the class element in the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // bool hashes to 1 or 0, so ticking a package flips only the lowest bit, e.g. base 6
            // becomes 7; a hashed collection holding the item will not find it after IsSelected
            // changes.
            return base.GetHashCode() ^ m_IsSelected.GetHashCode();
        }
        /// <summary>
        /// override to include the class elements in the equals check.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two items for the same package compare unequal when only one is ticked.
            return Equals(obj as UIPackageItem);
        }
        /// <summary>
        /// override to include the class elements in the equals check.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Equals(UIPackageItem obj)
        {
            // The cast picks the BasePackage overload; obj.IsSelected is read only when that call
            // returns true, and obj is null for any non-UIPackageItem.
            return base.Equals((BasePackage)obj) && m_IsSelected == obj.IsSelected;
        }
    } // class UIPackageItem
} // namespace
