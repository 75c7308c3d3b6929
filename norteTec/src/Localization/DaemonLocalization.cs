/*
 * Looks up the daemon's user-facing strings by name in this assembly's
 * norteTec.Localization.DaemonLocalization resources, for the current UI culture.
 */
namespace norteTec.Localization {
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings.
	/// </summary>
	internal class DaemonLocalization {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				// The manager is created on first use and reused by every property afterwards.
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("norteTec.Localization.DaemonLocalization", typeof(DaemonLocalization).Assembly);
				}
				return resourceMan;
			}
		}

		internal static string Notification {
			// GetString gives null when no resource of that name exists.
			get { return ResourceManager.GetString("Notification"); }
		}

		internal static string DaemonProblem {
			get { return ResourceManager.GetString("DaemonProblem"); }
		}

		internal static string Reinstall {
			get { return ResourceManager.GetString("Reinstall"); }
		}

		internal static string ProgramError {
			get { return ResourceManager.GetString("ProgramError"); }
		}
	}
}
