/*
 * Publishes one hardware configuration panel through an untyped object array.
 */
using System;

namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    public class AssemblyInterface
    {
        public Object[] Panels
        {
            get
            {
                // Every read of Panels builds a new panel instance.
                return new Object[] { new HardwareConfigurationPanel() };
            }
        }
    }
}
