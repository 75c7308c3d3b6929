using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace SoftwareConfigurationPanel
{
    /// <summary>
    /// How SoftwareConfigurationPanel.resx stores the game list's groups: it deserializes to a new
    /// ListViewGroup. Mono deserializes a stored ListViewGroup that has no items without an item
    /// collection, and adding such a group to a ListView then fails.
    /// </summary>
    [Serializable]
    internal class ListViewGroupResource : IObjectReference
    {
        public string Name;
        public string Header;

        public object GetRealObject(StreamingContext context)
        {
            ListViewGroup group = new ListViewGroup(Header);
            group.Name = Name;
            return group;
        }
    }
}
