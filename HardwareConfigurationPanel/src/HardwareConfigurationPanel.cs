using System;
using System.Collections;
using System.Windows.Forms;

namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>
    /// The hardware configuration plug-in panel: the device map (DirectControlScene) above a list
    /// of the devices. The scene reports its devices to this panel, its parent.
    /// </summary>
    public class HardwareConfigurationPanel : UserControl
    {
        private DirectControlScene scene = new DirectControlScene();
        private ListView deviceList = new ListView();

        public HardwareConfigurationPanel()
        {
            this.deviceList.Dock = DockStyle.Fill;
            this.deviceList.View = View.Details;
            this.deviceList.FullRowSelect = true;
            this.deviceList.HideSelection = false;
            this.deviceList.MultiSelect = false;
            this.deviceList.Name = "deviceList";
            this.deviceList.Columns.Add("Device", 180);
            this.deviceList.Columns.Add("Vendor", 120);
            this.deviceList.Columns.Add("Type", 80);
            this.deviceList.Columns.Add("Location", 70);

            this.scene.Dock = DockStyle.Top;
            // The device service reports to the scene's window, which exists from here on.
            this.scene.HandleCreated += delegate { DirectControlScene.initialiseDirectControl(this.scene.Handle); };

            this.Controls.Add(this.deviceList);
            this.Controls.Add(this.scene);
        }

        public string PanelID
        {
            get { return "hardwareConfigurationPanel"; }
        }

        public string PanelButtonText
        {
            get { return "Hardware Configuration"; }
        }

        public string PanelDescription
        {
            get { return "Place your velbeLio devices around you and test them."; }
        }

        public int PanelLevel
        {
            get { return 0; }
        }

        /// <summary>
        /// Refills the list from the scene's devices and selects the device with the given id
        /// (none for -1).
        /// </summary>
        internal void updateList(ArrayList devices, int selectedId)
        {
            this.deviceList.BeginUpdate();
            this.deviceList.Items.Clear();
            foreach (Device device in devices)
            {
                ListViewItem item = new ListViewItem(new string[] { device.description, device.vendor, device.type.ToString(), device.location.ToString() });
                item.Tag = device.id;
                this.deviceList.Items.Add(item);
            }
            this.deviceList.EndUpdate();
            selectListviewItem(selectedId);
        }

        /// <summary>
        /// Selects the row of the device with the given id.
        /// </summary>
        internal void selectListviewItem(int id)
        {
            foreach (ListViewItem item in this.deviceList.Items)
            {
                item.Selected = (int)item.Tag == id;
            }
        }
    }
}
