namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>
    /// Counterpart of the DCUI 3.0 specification height field (section
    /// 5.1 Device Template).
    /// </summary>
    internal enum DeviceHeight : int
    {
        /// <summary>
        /// Any (0) is the value a new Device keeps, because its constructor never sets height.
        /// </summary>
        Any = 0x00000000,/// <summary>defines a low height.</summary>
        Low = 0x00000001,/// <summary>defines a middle height.</summary>
        Middle = 0x00000002,/// <summary>defines a high height.</summary>
        High = 0x00000003,
    }
}
