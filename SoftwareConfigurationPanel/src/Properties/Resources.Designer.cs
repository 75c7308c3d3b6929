namespace SoftwareConfigurationPanel.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the effect icons.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SoftwareConfigurationPanel.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap icon_lights {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_lights"); }
        }
        
        internal static System.Drawing.Bitmap icon_lights_disabled {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_lights_disabled"); }
        }
        
        internal static System.Drawing.Bitmap icon_fan {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_fan"); }
        }
        
        internal static System.Drawing.Bitmap icon_fan_disabled {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_fan_disabled"); }
        }
        
        internal static System.Drawing.Bitmap icon_rumble {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_rumble"); }
        }
        
        internal static System.Drawing.Bitmap icon_rumble_disabled {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_rumble_disabled"); }
        }
    }
}
