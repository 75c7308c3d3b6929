namespace Zentevik.velbeLio.Incubator.ControlPanel.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class ControlPanelLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Zentevik.velbeLio.Incubator.ControlPanel.Localization.ControlPanelLocalization", typeof(ControlPanelLocalization).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The panel "{0}" could not be shown.
        /// </summary>
        internal static string GotoPanelFailed {
            get {
                return ResourceManager.GetString("GotoPanelFailed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ErrorCaption {
            get {
                return ResourceManager.GetString("ErrorCaption");
            }
        }
    }
}
