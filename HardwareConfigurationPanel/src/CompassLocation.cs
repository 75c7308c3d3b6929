using System;
using System.Drawing;

namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>
    /// One compass point. It spreads its devices over four sublocations and counts how many devices
    /// sit at each one.
    /// </summary>
    internal class CompassLocation
    {
        private Point position;
        internal Point[] sublocations;
        private int[] devicesAtSublocations;
        internal DeviceLocation location;




        /// <summary>
        /// Creates an instance of a CompassLocation.
        /// </summary>
        /// <param name="reqPosition">The requested (initial) position.</param>
        /// <param name="reqLocation">The requested (initial) location.</param>
        public CompassLocation(Point reqPosition, DeviceLocation reqLocation)
        {
            position = reqPosition;
            location = reqLocation;

            // every location holds 4 sublocations 
            sublocations = new Point[4];

            // Until these are reassigned, every sublocation shares the base point (0,0).
            sublocations[0] = new Point(0, 0);
            sublocations[1] = new Point(0, 0);
            sublocations[2] = new Point(0, 0);
            sublocations[3] = new Point(0, 0);

            // for each sublocation, there is an index holding
            // the number of items that is take place
            // in a particular sub-location
            devicesAtSublocations = new int[4];
            devicesAtSublocations[0] = 0;
            devicesAtSublocations[1] = 0;
            devicesAtSublocations[2] = 0;
            devicesAtSublocations[3] = 0;
        }



        /// <summary>
        /// Drawing hook for the compass location; it draws nothing.
        /// </summary>
        /// <param name="graphics">The canvas to draw the compass.</param>
        /// <param name="offsetX">The x-offset.</param>
        /// <param name="offsetY">The y-offset.</param>
        internal void draw(System.Drawing.Graphics graphics, int offsetX, int offsetY)
        {
        }



        /// <summary>
        /// Retrieve the position of this compass location.
        /// </summary>
        /// <returns>
        /// The requested position (expressed in a point value).
        /// </returns>
        internal Point getPosition()
        {
            return position;
        }



        /// <summary>
        /// Retrieve (and create) new sublocations for devices at this 
        /// compass location.
        /// </summary>
        /// <param name="subLocIndex">The sublocation index - used by the device to identify its sublocation.</param>
        /// <returns>
        /// The requested sublocation position (expressed in a Point instance).
        /// </returns>
        internal Point getSubposition(ref int subLocIndex)
        {
            // initialize value
            int minAmount = 0;
            // Starting at MaxValue makes sure the first count always wins the first comparison.
            int minValue = Int32.MaxValue;

            // retrieve the sublocation with the lowest amount of
            // devices that take their position here
            for (int i = 0; i < devicesAtSublocations.Length; i++)
            {
                // The strict less-than sends ties to the lowest index, so an empty location fills
                // 0, 1, 2, 3 and then 0 again.
                if (devicesAtSublocations[i] < minValue)
                {
                    minAmount = i;
                    minValue = devicesAtSublocations[i];
                }
            }

            // pass-by-ref sublocation index of the device
            subLocIndex = minAmount;

            Point offset;
            // Point is a struct, so this is a copy and the stored sublocation stays as it was.
            offset = sublocations[minAmount];
            // Each device already placed here moves the next one 5 px up and left. For example, a
            // third device at sublocation 1 (count 2) gets sublocations[1] minus (10,10).
            offset.X -= devicesAtSublocations[minAmount] * 5;
            offset.Y -= devicesAtSublocations[minAmount] * 5;

            // increment the number of devices taking their position
            // at this sublocation
            ++devicesAtSublocations[minAmount];

            return offset;
        }



        /// <summary>
        /// Indicate that a previously stored device is going to be deleted
        /// (and is no longer positioned at this particular sublocation).
        /// </summary>
        /// <param name="index">The sublocation index of the device.</param>
        internal void removeFromSublocation(int index)
        {
            // index must be 0 to 3, as returned by getSubposition. A freed slot has a lower count,
            // so getSubposition picks it first.
            --devicesAtSublocations[index];

            return;
        }
    }
}
