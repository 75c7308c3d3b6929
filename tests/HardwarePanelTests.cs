/*
 * Tests the control panel's hardware page. Each test writes its own device file and points the
 * DIRECTCONTROL_DEVICES environment variable at it, then opens a rentaTo form on that page and
 * waits until the device list shows all three devices. The tests never move a real pointer: they
 * call the scene's protected mouse handlers by reflection and read its private fields, such as
 * devices, id, position and compassLocations. Effects are then checked in three places: the list,
 * the device interface log written into the same folder, and the device file itself.
 */
extern alias controlpanel;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using controlpanel::Zentevik.velbeLio.Incubator.ControlPanel;

namespace velbeLio.Tests
{
    /// <summary>The hardware panel inside the control panel, on the device stand-in's own device file.</summary>
    public class HardwarePanelTests : IDisposable
    {
        readonly string folder = Fixture.NewFolder();
        readonly string deviceFile;
        readonly rentaTo form;
        readonly Control scene;
        readonly ListView list;

        public HardwarePanelTests()
        {
            deviceFile = Path.Combine(folder, "devices.txt");
            // The first number is the device id and the third is the compass index: index 3 shows
            // as NE and index 4 as N, and a drag rewrites it (6 shows as W). Type 1 is listed as
            // Light and type 2 as Fan.
            File.WriteAllLines(deviceFile, new[] { "1 1 3 2 1 1 Left light|Zentevik", "2 1 3 2 1 1 Right light|Zentevik", "3 2 4 1 1 1 Fan|Other" });
            Environment.SetEnvironmentVariable("DIRECTCONTROL_DEVICES", deviceFile);
            form = new rentaTo("hardwareConfigurationPanel");
            form.Show();
            scene = form.Controls["hardwareConfigurationPanel"].Controls["DirectControlScene"];
            list = Ui.Find<ListView>(form, "deviceList");
            // The list fills through the message loop, so the constructor pumps messages until it
            // holds three rows; the assertion fails after Pump's 10-second default.
            Assert.True(Ui.Pump(() => list.Items.Count == 3));
        }

        public void Dispose()
        {
            form.Dispose();
        }

        ArrayList Devices { get { return (ArrayList)Ui.Field(scene, "devices"); } }

        object Device(int id)
        {
            return Devices.Cast<object>().Single(d => (int)Ui.Field(d, "id") == id);
        }

        /// <summary>Where the scene draws a device, in the scene's own coordinates.</summary>
        Point OnScene(Point position)
        {
            // Centres a device position on the scene, for example a 600 by 400 scene maps (10, 20)
            // to (10 + 300 - 234, 20 + 200 - 184) = (76, 36).
            return new Point(position.X + scene.Width / 2 - 234, position.Y + scene.Height / 2 - 184);
        }

        Point CompassPoint(int index, int sublocation)
        {
            object compass = ((Array)Ui.Field(scene, "compassLocations")).GetValue(index);
            // Each compass location holds a private array of sublocations; two devices at one
            // compass index take sublocations 0 and 1, as the first test checks.
            return ((Point[])compass.GetType().GetField("sublocations", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(compass))[sublocation];
        }

        void Mouse(string handler, MouseButtons button, Point at)
        {
            // Calls the protected handler by reflection with zero clicks and zero wheel delta, so
            // the scene reacts as it would to a real pointer at that point.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(scene, new object[] { new MouseEventArgs(button, 0, at.X, at.Y, 0) });
        }

        string Log()
        {
            return File.ReadAllText(Path.Combine(folder, "DirectControlInterfaces.log"));
        }

        [Fact]
        public void DevicesShowOnTheMapAndInTheListUntilRemoved()
        {
            // The sub-items are name, vendor, type and compass direction; both lights share NE.
            Assert.Equal(new[] { "Left light|Zentevik|Light|NE", "Right light|Zentevik|Light|NE", "Fan|Other|Fan|N" },
                list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
            Assert.Equal(CompassPoint(3, 0), (Point)Ui.Field(Device(1), "position"));
            Assert.Equal(CompassPoint(3, 1), (Point)Ui.Field(Device(2), "position"));
            Assert.Equal(CompassPoint(4, 0), (Point)Ui.Field(Device(3), "position"));

            // Dropping device 2 from the file must remove it from both the list and the scene's
            // devices array without reopening the form.
            File.WriteAllLines(deviceFile, new[] { "1 1 3 2 1 1 Left light|Zentevik", "3 2 4 1 1 1 Fan|Other" });
            Assert.True(Ui.Pump(() => list.Items.Count == 2));
            Assert.Equal(2, Devices.Count);
        }

        [Fact]
        public void PointingAtADeviceSelectsAndTestsItUntilThePointerLeaves()
        {
            // Hovering over the fan selects its row and starts its test.
            Mouse("OnMouseMove", MouseButtons.None, OnScene((Point)Ui.Field(Device(3), "position")));
            Assert.Equal("Fan", list.SelectedItems.Cast<ListViewItem>().Single().Text);
            // Leaving the scene stops the device under test before the pointer can start testing
            // another one.
            typeof(Control).GetMethod("OnMouseLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scene, new object[] { EventArgs.Empty });
            Mouse("OnMouseMove", MouseButtons.None, OnScene((Point)Ui.Field(Device(1), "position")));

            // The registerWindow line is written when the form opens, so it is stripped and only
            // the hover, leave and hover sequence is compared.
            Assert.Equal("testFan 3\nstopDevice 3\ntestLightWhite 1\n", Log().Replace("registerWindow 0\n", ""));
        }

        [Fact]
        public void DraggingADeviceMovesItToTheNearestCompassPoint()
        {
            Point from = OnScene((Point)Ui.Field(Device(3), "position"));
            // The pointer first rests on the fan without a button, so the fan is under the pointer
            // before the button goes down.
            Mouse("OnMouseMove", MouseButtons.None, from);
            Mouse("OnMouseDown", MouseButtons.Left, from);
            // The drag passes 10 to the right of and 20 above sublocation 3 of compass index 6,
            // and the button is released on that sublocation.
            Mouse("OnMouseMove", MouseButtons.Left, OnScene(new Point(CompassPoint(6, 3).X + 10, CompassPoint(6, 3).Y - 20)));
            Mouse("OnMouseUp", MouseButtons.Left, OnScene(CompassPoint(6, 3)));

            Assert.Contains("setLocation 3 W\n", Log());
            // The fan ends at sublocation 0 of index 6, not at sublocation 3 where it was dropped.
            Assert.Equal(CompassPoint(6, 0), (Point)Ui.Field(Device(3), "position"));
            ListViewItem fan = list.Items.Cast<ListViewItem>().Single(i => i.Text == "Fan");
            Assert.Equal("W", fan.SubItems[3].Text);
            Assert.True(fan.Selected);
            // The new compass index 6 is written back into the fan's line of the device file.
            Assert.Contains("3 2 6 1 1 1 Fan|Other", File.ReadAllText(deviceFile));
        }
    }
}
