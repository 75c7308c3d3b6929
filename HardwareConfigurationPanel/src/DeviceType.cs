namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>
    /// Counterpart of the DCUI Specification 3.0 type field (section 5.1 Device
    /// Template).
    /// </summary>
    /// <remarks>
    /// Although the legacy DCUI 3.0 specification mentioned other than the
    /// following device types, the server doesn't know about these
    /// deprecated types so thay are omitted from this enumeration.
    /// </remarks>
    internal enum DeviceType : int
    {
        /// <summary>
        /// Device.CompareTo sorts by these values, so Unknown sorts first. Only Light, Fan and
        /// Rumbler start a native test when highlighted.
        /// </summary>
        Unknown = 0x00000000,/// <summary>defines a light device.</summary>
        Light = 0x00000001,/// <summary>defines a fan device.</summary>
        Fan = 0x00000002,/// <summary>defines a rumbler device.</summary>
        Rumbler = 0x00000003,
    }
}
