using System;
using Zentevik.velbeLio.Incubator.ControlPanel.Properties;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>The device as specified in the DCUI Specification 3.1, section 5.1 Device Template.</summary>
    /// <remarks>
    /// This class holds specific information about a device.
    /// This specific information is required by the DCUI, which graphically visualises this data. 
    /// 
    /// Information is also present that does not belong to the original DCUI Specification 3.1. This
    /// information is extra added information to make it possible to select a device in a DCUI and
    /// be able to activate/test only that device. This functionality, however, is not part of the
    /// original DCUI specification.
    /// 
    /// This class also holds functionaly for graphically drawing a device in the DCUI.
    /// </remarks>
    internal class Device : IComparable
    {
        /// <summary>The device identifier (as specified in the DCUI Specification section 5.1).</summary>
        internal readonly int id;

        /// <summary>The device type (as specified in the DCUI Specification section 5.1).</summary>
        internal DeviceType type;

        /// <summary>The device description (as specified in the DCUI Specification section 5.1).</summary>
        internal string description;

        /// <summary>The vendor description (as specified in the DCUI Specification section 5.1).</summary>
        internal string vendor;

        /// <summary>The device location (as specified in the DCUI Specification section 5.1).</summary>
        internal DeviceLocation location;

        /// <summary>The device height.</summary>
        internal DeviceHeight height;

        /// <summary>The device status (as specified in the DCUI Specification section 5.1) - TRUE = enabled, FALSE = disabled.</summary>
        internal bool enabled;

        /// <summary>The device scaling factor (as specified in the DCUI Specification section 5.1 - a value between 0-255.</summary>
        internal int scalingFactor;

        /// <summary>The x- and y-coordinate (as specified in the DCUI Specification section 5.1) - measured in pixels.</summary>
        internal Point position;

        /// <summary>Indicates whether the device has been selected or not.</summary>
        internal bool selected;
        private Image icon;                     // The device icon (as specified in the DCUI Specification section 5.1).
        private Image highlightIcon;            // The higlight icon.
        private Image selectedIcon;             // The selected icon.
        private bool m_highlighted;             // Indicates whether the device is highlighted or not.
        /// <summary>
        /// Starts at 0. A CompassLocation hands out indexes 0 to 3, one for each of its four
        /// sublocations.
        /// </summary>
        internal int sublocationIndex;          // The sublocation specified by a North-East-South-West index.



        /// <summary>
        ///  Implemenation of the IComparable interface. Comparisons are based
        ///  on the type of device (this is handy when layouting a DCUI and collisions
        ///  need be handled).
        /// </summary>
        public int CompareTo(Object obj)
        {
            // A null argument or one that is not a Device throws here, since nothing is checked
            // before the cast.
            Device rhs = (Device)obj;

            // Orders by the enum's integer value: Unknown, Light, Fan, then Rumbler. Devices of
            // the same type compare equal, so a sort may leave them in any order.
            return type.CompareTo(rhs.type);
        }


        #region constructors






        /// <summary>
        /// Creates an instance of a specific device (PhDevTemplate).
        /// </summary>
        /// <param name="reqID">The requested device identifier.</param>
        /// <param name="t">The requested device type.</param>
        /// <param name="l">The (requested) device location.</param>
        public Device(int reqID, DeviceType t, DeviceLocation l)
        {
            id = reqID;
            type = t;
            location = l;

            // Unknown and any undefined DeviceType value both fall through to the unknown icon.
            if (type == DeviceType.Light)
            {
                icon = (Image)Resources.DCUI_32_light;
            }
            else if (type == DeviceType.Fan)
            {
                icon = (Image)Resources.DCUI_32_fan;
            }
            else if (type == DeviceType.Rumbler)
            {
                icon = (Image)Resources.DCUI_32_rumble;
            }
            else
            {
                icon = (Image)Resources.DCUI_32_unknown;
            }
            highlightIcon = (Image)Resources.highlight;
            selectedIcon = (Image)Resources.select;

            selected = false;
            // Sets the field rather than the property, so creating a device never calls the native
            // library.
            m_highlighted = false;

            vendor = "";
            description = "";
            sublocationIndex = 0;
            // height, enabled and scalingFactor keep their defaults of Any, false and 0. A new
            // device therefore draws with the disabled overlay until enabled is set.
            position = new Point(0, 0);
        }

        #endregion constructors

        #region highlighting




        /// <summary>
        /// Gets or sets the highlighted-state. 
        /// </summary>
        /// 
        /// <remarks>
        /// Note that it has side-effects (testing is activated)
        /// </remarks>
        public bool highlighted
        {
            get { return m_highlighted; }
            set
            {
                // Only a real change reaches the native library, so setting the same value twice
                // starts or stops nothing.
                if (m_highlighted != value)
                {
                    // The new state is stored before the native call, so it stays changed even if
                    // that call throws.
                    m_highlighted = value;

                    // The native library loads on the first call. A missing library or entry point
                    // throws DllNotFoundException or EntryPointNotFoundException.
                    try
                    {
                        if (m_highlighted)
                        {
                            // Unknown has no case, so highlighting it calls nothing, while
                            // removing the highlight still calls stopDevice.
                            switch (type)
                            {
                                case DeviceType.Light:
                                    testLightWhite(id);
                                    break;
                                case DeviceType.Fan:
                                    testFan(id);
                                    break;
                                case DeviceType.Rumbler:
                                    testRumbler(id);
                                    break;
                            }
                        }
                        else
                            stopDevice(id);
                    }
                    catch (Exception)
                    {
                        // ignore exception in the case where the native device library is not available
                    }
                }

                return;
            }
        }

        #endregion highlighting
        #region drawing






        /// <summary>
        /// Draws the device in a 2D world.
        /// </summary>
        /// <param name="graphics">The graphical canvas that is used to draw the device on.</param>
        /// <param name="offsetX">The x-offset.</param>
        /// <param name="offsetY">The y-offset</param>
        internal void draw(Graphics graphics, int offsetX, int offsetY)
        {
            // Layers are painted in this order: selection ring, background circle, highlight ring,
            // icon, disabled overlay. Each later layer covers the earlier ones.
            if (selected)
            {
                // The rings are drawn at native size, clipped to a 48x48 box. With position
                // (100,100) and zero offsets, that box spans (75,75) to (123,123), and the icon
                // spans (82,82) to (114,114).
                graphics.DrawImageUnscaledAndClipped(selectedIcon, new Rectangle(offsetX + position.X - 25, offsetY + position.Y - 25, 48, 48));
            }

            // The background circle only appears when there is no selection or highlight ring
            // around the icon.
            if (!selected && !highlighted)
            {
                // create a half-transparent black circle as a background
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(100, Color.Black)))
                    graphics.FillEllipse(brush, new Rectangle(offsetX + position.X - 16, offsetY + position.Y - 16, 32, 32));
            }

            // Selected and highlighted can both hold, and then the highlight ring is drawn over
            // the selection ring.
            if (m_highlighted)
            {
                graphics.DrawImageUnscaledAndClipped(highlightIcon, new Rectangle(offsetX + position.X - 25, offsetY + position.Y - 25, 48, 48));
            }

            graphics.DrawImageUnscaledAndClipped(icon, new Rectangle(offsetX + position.X - 18, offsetY + position.Y - 18, 32, 32));

            // Uses the icon's own rectangle, so the overlay darkens exactly the icon area.
            if (!enabled)
            {
                // create a half-transparent black circle to indicate disabled-state
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(100, Color.Black)))
                    graphics.FillEllipse(brush, new Rectangle(offsetX + position.X - 18, offsetY + position.Y - 18, 32, 32));
            }
        }
        #endregion drawing
        #region native methods



        // declare entry points for native methods (used for testing purposes)
        [DllImport("./DirectControlInterfaces.dll", EntryPoint = "testLightWhite")]
        private static extern void testLightWhite(int device);
        [DllImport("./DirectControlInterfaces.dll", EntryPoint = "testFan")]
        private static extern void testFan(int device);
        [DllImport("./DirectControlInterfaces.dll", EntryPoint = "testRumbler")]
        private static extern void testRumbler(int device);
        /// <summary>
        /// This is the one call that turns a device off, whatever its type.
        /// </summary>
        [DllImport("./DirectControlInterfaces.dll", EntryPoint = "stopDevice")]
        private static extern void stopDevice(int device);
        #endregion native methods


    }
}
