/*
 * Gives the daemon's tray icon from this assembly's norteTec.Resources resources, creating the
 * resource manager on first use.
 */
namespace norteTec {
	/// <summary>
	/// The daemon's images: the tray icon.
	/// </summary>
	internal class Resources {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("norteTec.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static System.Drawing.Icon velbeLio {
			// Each read fetches the icon through GetObject again; a missing resource yields null.
			get { return (System.Drawing.Icon)ResourceManager.GetObject("velbeLio"); }
		}
	}
}
