/*
 * Shows hardware devices as draggable markers on a compass-style grid and keeps their placement in
 * step with a native device library. A window message adds or removes entries in the devices list
 * and places each new device in a free sublocation of its matching compass location. OnPaint draws
 * the devices and then the nine compass locations, all shifted so the grid stays centred in the
 * control. Hovering highlights a device, and pressing on it frees its sublocation and moves it to
 * the end of the list. Dragging moves the highlighted device, and releasing snaps it to the
 * nearest compass location and reports that location to the native library and the parent panel.
 * The static initialiseDirectControl restarts a system service and registers a window handle with
 * the native library.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


namespace Zentevik.velbeLio.Incubator.ControlPanel
{

	public class DirectControlScene : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Layout size that all compass and sublocation coordinates are computed against; drawing
        /// and mouse code convert between this space and the actual control size.
        /// </summary>
        private static int initialWidth = 468;
		private static int initialHeight = 369;

        /// <summary>
        /// Degrees-to-radians factor, used with multiples of 45 to place the eight ring locations.
        /// </summary>
        private static double DEG_TO_RAD = 0.0174532925;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds Device objects in drawing order; later entries are painted over earlier ones,
		/// which the mouse handlers rely on.
		/// </summary>
		internal ArrayList devices;
		/// <summary>
		/// Nine entries: indices 0 to 7 form a ring and index 8 is the centre.
		/// </summary>
		internal CompassLocation[] compassLocations;

		[DllImport("./DirectControlInterfaces.dll")]
		static extern void registerWindow(IntPtr hwnd);

		[DllImport("./DirectControlInterfaces.dll")]
		static extern IntPtr getDescription(int device);

		[DllImport("./DirectControlInterfaces.dll")]
		static extern IntPtr getVendor(int device);

		[DllImport("./DirectControlInterfaces.dll")]
		static extern void setLocation(int device, String location);		

		protected override void Dispose(bool disposing)
		{
			if(disposing)	{
				if(components != null)	{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DirectControlScene
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = global::Zentevik.velbeLio.Incubator.ControlPanel.Properties.Resources.DCUI_grid_labelled;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.DoubleBuffered = true;
			this.MaximumSize = new System.Drawing.Size(2000, 330);
			this.MinimumSize = new System.Drawing.Size(0, 330);
			this.Name = "DirectControlScene";
			this.Size = new System.Drawing.Size(458, 330);
			this.MouseLeave += new System.EventHandler(this.DirectControlScene_MouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DirectControlScene_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DirectControlScene_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DirectControlScene_MouseUp);
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Runs sc to stop and then start the named service, waiting for each to exit, and reuses
        /// the same Process object for both runs. It then pauses 250 ms before registering the
        /// handle. thisHandle must be a boxed IntPtr; a failed cast or native call is swallowed by
        /// the empty catch.
        /// </summary>
        public static void initialiseDirectControl(object thisHandle)
        {
            Process stopHardwareService = new Process();
            ProcessStartInfo stopHardwareServiceInfo = new ProcessStartInfo("sc", "stop \"Zentevik velbeLio USB HAL\"");

            stopHardwareServiceInfo.CreateNoWindow = true;
            stopHardwareServiceInfo.UseShellExecute = false;
            stopHardwareServiceInfo.RedirectStandardOutput = true;
            stopHardwareService.StartInfo = stopHardwareServiceInfo;
            stopHardwareService.Start();
            stopHardwareService.WaitForExit();

            ProcessStartInfo startHardwareServiceInfo = new ProcessStartInfo("sc", "start \"Zentevik velbeLio USB HAL\"");

            startHardwareServiceInfo.CreateNoWindow = true;
            startHardwareServiceInfo.UseShellExecute = false;
            startHardwareServiceInfo.RedirectStandardOutput = true;

            stopHardwareService.StartInfo = startHardwareServiceInfo;
            stopHardwareService.Start();
            stopHardwareService.WaitForExit();
            stopHardwareService.Dispose();

            // Short pause after the service restart before the native library is given the window
            // handle.
            Thread.Sleep(250);

            try
            {
                registerWindow((IntPtr)thisHandle);
            }
            catch (Exception)
            {

            }
        }

        public DirectControlScene()
		{
			InitializeComponent();
			// Sets the background image again after the designer code has run.
			this.BackgroundImage = global::Zentevik.velbeLio.Incubator.ControlPanel.Properties.Resources.DCUI_grid_labelled;


			devices = new ArrayList();
			compassLocations = new CompassLocation[9];
			

			// Ring point i lies 45*i degrees round at radius 120, using sin for x and cos for y,
			// so screen y grows downward. For example, i=0 gives (234, 304) below the centre (234,
			// 184), and i=2 gives (354, 184) to its right. Sublocation 0 sits on the same ray at
			// radius 80, and sublocation 3 sits on the ring point itself.
			for (int i=0; i<8; i++)
			{
				compassLocations[i] = new CompassLocation(new Point((int)(Math.Sin(i*DEG_TO_RAD*45)*120) + initialWidth/2, (int)(Math.Cos(i*DEG_TO_RAD*45)*120) + initialHeight/2), (DeviceLocation)i);
				compassLocations[i].sublocations[0] = new Point((int)(Math.Sin(i*DEG_TO_RAD*45)*80) + initialWidth/2, (int)(Math.Cos(i*DEG_TO_RAD*45)*80) + initialHeight/2);
				compassLocations[i].sublocations[3] = new Point((int)(Math.Sin(i*DEG_TO_RAD*45)*120) + initialWidth/2, (int)(Math.Cos(i*DEG_TO_RAD*45)*120) + initialHeight/2);
			}   

			// The centre location has three sublocations 25 px away: one below and two diagonally
			// above.
			compassLocations[8] = new CompassLocation(new Point(initialWidth/2, initialHeight/2), DeviceLocation.C);
			compassLocations[8].sublocations[0] = new Point(initialWidth/2, 25 + initialHeight/2);
			compassLocations[8].sublocations[1] = new Point(25 + initialWidth/2, -25 + initialHeight/2);
			compassLocations[8].sublocations[2] = new Point(-25 + initialWidth/2, -25 + initialHeight/2);

			int offx = initialWidth/2;
			int offy = initialHeight/2;

			// Sublocations 1 and 2 of each ring location are set by hand as two points flanking
			// the ring point, each about 140 px from the centre.
			compassLocations[0].sublocations[1] = new Point(offx+40,  offy+140);
			compassLocations[0].sublocations[2] = new Point(offx-40,  offy+140);
			compassLocations[1].sublocations[1] = new Point(offx+75,  offy+125);
			compassLocations[1].sublocations[2] = new Point(offx+125, offy+75);
			compassLocations[2].sublocations[1] = new Point(offx+140, offy-40);
			compassLocations[2].sublocations[2] = new Point(offx+140, offy+40);
			compassLocations[3].sublocations[1] = new Point(offx+125, offy-75);
			compassLocations[3].sublocations[2] = new Point(offx+75,  offy-125);
			compassLocations[4].sublocations[1] = new Point(offx+40,  offy-140);
			compassLocations[4].sublocations[2] = new Point(offx-40,  offy-140);
			compassLocations[5].sublocations[1] = new Point(offx-125, offy-75);
			compassLocations[5].sublocations[2] = new Point(offx-75,  offy-125);
			compassLocations[6].sublocations[1] = new Point(offx-140, offy-40);
			compassLocations[6].sublocations[2] = new Point(offx-140, offy+40);
			compassLocations[7].sublocations[1] = new Point(offx-75,  offy+125);
			compassLocations[7].sublocations[2] = new Point(offx-125, offy+75);
		}

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The message packs its data into bytes of WParam and LParam, read through
            // BitConverter in machine byte order. WParam byte 0 is the device id, byte 1 is zero
            // for removal, and byte 2 is zero when enabled. LParam bytes 0 to 3 are type,
            // location, height and scaling factor.
            if (m.Msg == 1024)
            {
                byte[] idAndState;
                byte[] typeloc;

                Device thisDev;

                idAndState = BitConverter.GetBytes(m.WParam.ToInt32());
                typeloc = BitConverter.GetBytes(m.LParam.ToInt32());

                if (idAndState[1] == 0)
                {
                    // remove device
                    foreach (Device device in devices)
                    {
                        // Frees the device's sublocation before dropping it; the break right after
                        // Remove ends the enumeration of the list it changed.
                        if (device.id == idAndState[0])
                        {
                            // remove device from compass locations
                            for (int i = 0; i < compassLocations.Length; i++)
                            {
                                if (compassLocations[i].location == device.location)
                                {
                                    compassLocations[i].removeFromSublocation(device.sublocationIndex);
                                }
                            }
                            // remove device from devices vector
                            devices.Remove(device);

                            break;
                        }
                    }
                }
                else
                {
                    // add device
                    thisDev = new Device(idAndState[0], (DeviceType)typeloc[0], (DeviceLocation)typeloc[1]);
                    // If a native call fails here, the later fields keep their defaults and the
                    // device is still added.
                    try
                    {
                        thisDev.height = (DeviceHeight)typeloc[2];
                        thisDev.scalingFactor = typeloc[3];

                        thisDev.description = Marshal.PtrToStringAnsi(getDescription(thisDev.id));
                        thisDev.vendor = Marshal.PtrToStringAnsi(getVendor(thisDev.id));

                        thisDev.enabled = idAndState[2] == 0;
                    }
                    catch (Exception)
                    {

                    }

                    // find correct position
                    for (int i = 0; i < compassLocations.Length; i++)
                    {
                        // If no compass location matches, position and sublocationIndex keep their
                        // defaults.
                        if (thisDev.location == compassLocations[i].location)
                        {
                            // position found
                            int sublocationIndex = 0;
                            thisDev.position = compassLocations[i].getSubposition(ref sublocationIndex);
                            thisDev.sublocationIndex = sublocationIndex;
                            break;
                        }
                    }

                    // append device to devices vector
                    devices.Add(thisDev);
                }

                ((HardwareConfigurationPanel)Parent).updateList(devices, -1);
                // Both this list update and the repaint run after every handled message, whether
                // it added or removed a device.
                Refresh();
            }
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			foreach (Device device in devices)
				device.draw(g, Width/2-initialWidth/2, Height/2-initialHeight/2);

			for (int i=0; i<9; i++)
				compassLocations[i].draw(g, Width/2-initialWidth/2, Height/2-initialHeight/2);

			//border
			SolidBrush theBrush = new SolidBrush(Color.FromArgb(127, 157, 185));
			Pen thePen = new Pen(theBrush);
			g.DrawLine(thePen, 0, 0,                Width-1, 0);
			g.DrawLine(thePen, 0, Height-1, Width-1, Height-1);
			g.DrawLine(thePen, 0, 0,                0,       Height-1);
			g.DrawLine(thePen, Width-1, 0, Width-1, Height-1);
			thePen.Dispose();
			theBrush.Dispose();
		}

		private void DirectControlScene_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Converts the click into layout space so it can be compared with device positions.
			int x = e.X - (Width/2 - initialWidth/2);
			int y = e.Y - (Height/2 - initialHeight/2);

			int index;

			// Scans from the end because the last device is drawn on top. A squared distance under
			// 256 means the click is within 16 px of the marker.
			for (index = devices.Count - 1; index >= 0; index--)
			{
				int dx = x - ((Device)devices[index]).position.X;
				int dy = y - ((Device)devices[index]).position.Y;
				if ((dx*dx + dy*dy) < 256)
				{
					((Device)devices[index]).selected = true;

					// remove from compass location
					for (int i = 0; i < compassLocations.Length; i++)
					{
						if (compassLocations[i].location == ((Device)devices[index]).location)
						{
							compassLocations[i].removeFromSublocation(((Device)devices[index]).sublocationIndex);
						}
					}
					// found a candidate so break
					break;
				}
			}

			// move the device to the top of the list in order to make this one selected on further move
			if (devices.Count > 0 && index >= 0)
			{
				// Moves the hit device to the end of the list so it draws on top and is found
				// first by later hit tests.
				Device tempDevice = (Device)devices[index];
				devices.RemoveAt(index);
				devices.Add (tempDevice);
			}
		
			Refresh();
		}

		private void DirectControlScene_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the highlighted device is dropped, that is the one the pointer hovered over
			// before the button went down.
			foreach (Device device in devices)
			{
				if (device.highlighted)
				{
					// remove the device from list. Adds back in proper position
					devices.Remove(device);

					device.selected = false;
					// check compassLocation closest to device
					int min = 0;
					// Starts above any expected distance; if every location were farther away, min
					// would stay 0.
					double mindist = 999.9;
					for (int i = 0; i < 9; i++)
					{
						int dx = (compassLocations[i].getPosition().X - device.position.X);
						int dy = (compassLocations[i].getPosition().Y - device.position.Y);
						double dist = Math.Sqrt(dx*dx+dy*dy);
						if (dist < mindist)
						{
							mindist = dist;
							min = i;
						}
					}

					device.location = compassLocations[min].location;
					int sublocationIndex = 0;
					// getSubposition picks the device's slot in the chosen location and reports
					// the slot index through the ref parameter, which is stored so the slot can be
					// freed later.
					device.position = compassLocations[min].getSubposition(ref sublocationIndex);
					device.sublocationIndex = sublocationIndex;

					devices.Add (device);

					// Sends the enum name of the new location to the native library; errors are
					// ignored, so the scene can differ from what the library holds.
					String name = device.location.ToString();
					//call hal service - set id = name
					try
					{
						setLocation(device.id, name);
					}
					catch (Exception)
					{
					}

					((HardwareConfigurationPanel)Parent).updateList(devices, device.id);

					break;
				}
			}
			Refresh();
		}

		private void DirectControlScene_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// While the left button is held, the first highlighted device follows the pointer,
			// converted into layout space.
			if (e.Button == MouseButtons.Left)
			{
				foreach (Device device in devices)
				{
					if (device.highlighted)
					{
						device.position.X = e.X - (Width/2 - initialWidth/2);
						device.position.Y = e.Y - (Height/2 - initialHeight/2);
						break;
					}
				}
			}
			else if (e.Button == MouseButtons.None)
			{
				int x = e.X - (Width/2 - initialWidth/2);
				int y = e.Y - (Height/2 - initialHeight/2);

				foreach (Device device in devices)
				{
					int dx = x - device.position.X;
					int dy = y - device.position.Y;
					// The 16 px hover radius matches the click test. The parent's list item is
					// selected only when a device first becomes highlighted, not on every move.
					if ((dx*dx + dy*dy) < 256)
					{
						if (device.highlighted == false)
						{
							device.highlighted = true;
							((HardwareConfigurationPanel)Parent).selectListviewItem(device.id);
						}
					}
					else
					{
						device.highlighted = false;
					}
				}
			}
			Refresh();
		}

		/// <summary>
		/// Clears every highlight when the pointer leaves, so a later release over nothing drops no
		/// device.
		/// </summary>
		private void DirectControlScene_MouseLeave(object sender, System.EventArgs e)
		{
			foreach (Device device in devices)
				device.highlighted = false;
			Refresh();
		}
	}
}
