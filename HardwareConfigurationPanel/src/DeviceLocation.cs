namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>
    /// Counterpart of the DCUI Specification 3.0 location field (section 5.1
    /// "Device Template").
    /// </summary>
    internal enum DeviceLocation : int
    {
        /// <summary>
        /// The eight compass points take 0 to 7, starting at S and turning through E to N and W. C
        /// is 8, outside that ring.
        /// </summary>
        S = 0x00000000,/// <summary>defines the south-east position.</summary>
        SE = 0x00000001,/// <summary>defines the east position.</summary>
        E = 0x00000002,/// <summary>defines the north-east position.</summary>
        NE = 0x00000003,/// <summary>defines the north position.</summary>
        N = 0x00000004,/// <summary>defines the north-west position.</summary>
        NW = 0x00000005,/// <summary>defines the west position.</summary>
        W = 0x00000006,/// <summary>defines the south-west position.</summary>
        SW = 0x00000007,/// <summary>defines the center position.</summary>
        C = 0x00000008,
    }
}
