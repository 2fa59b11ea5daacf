using System;
using System.ComponentModel; // for Category
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

// Only use _Enums_.cs to prevent confusion.

namespace Ralronix.CLR.UI.ClrCtrls
{
    #region Enums

    // Enumeration for control's states.
    public enum AdviseStatusState
    {
        Unknown,
        OK,
        Warning,
        Serious
    };

    // Enumeration for tests.
    public enum AdviseStatusTest
    {
        /// <summary>
        /// Values start at 1 and run sequentially; they are plain identifiers, not bit flags, so
        /// they must not be combined.
        /// </summary>
        SelfTest = 0x00000001,
        FlipTest = 0x00000002,
        LOSeparationAdjustment = 0x00000003,
        DeviceName = 0x00000004,
        Calibration = 0x00000005
    };

    internal enum CalType
    {
        Quick,
        Angle,
        FactoryAngle,
        DataCollection,
        B89Verifiction
    };

    // Rectangle given by its edges.
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    // The region numbers correspond to the number in the messages from the laser.
    // The data was generated with the micrometer. The direction between measurement regions
    // was determined with the equation:
    // position = (current - previous)Measure_um + previous_um
    // where Previous_um and current_um are the target positions in the coordinate system.
    // The regions numbers and regions boundaries were determined with the micrometer.
    //
    //
    // REGION        Micrometer   Coordinate    Target pos.    Previous      Current
    // Index         Direction    System       um             Measure_um     Measure_um
    //
    // REGION_ONE      Towards     Towards       3,770         none           5,251
    //
    // REGION_ONE_TWO  Towards     Towards       5,251         5,251          7,100
    //                 Away        Away          5,313         7,100          5,234
    // 
    // REGION_TWO      Towards     None
    //                 Away        None
    //
    // REGION_TWO_THREE Towards    None
    // 
    // REGION_THREE        Towards    Towards    31,994        none           33,284
    //
    // REGION_THREE_FOUR   Towards    Towards    33,121        33,284         64,690
    //                     Away       Away       33,033        64,690         32,814
    //
    // REGION_FOUR         Towards    None
    //                     Away       None
    //
    // REGION_FOUR_FIVE    Towards    None
    //
    // REGION_FIVE         Towards    Towards     94,497       none           96,219
    //
    // REGION_FIVE_SIX     Towards    Towards     95,813       96,219         128,131
    //                     Away       Away        95,695       128,131        95,276
    //
    // REGION_SIX          Towards    None
    //                     Away       None
    //
    // REGION_INVALID_REG  Towards    None
    //                     Away       None
    //
    internal enum RangeCalRegion
    {
        /*
        Full 26" away from origin.
        */
        RANGECAL_REG_ONE            = 0,

        /*
        Going away from zero for 25".
        */
        RANGECAL_REG_ONE_TWO        = 1,

        /*
        Transition below 26".
        */
        RANGECAL_REG_TWO            = 2,
 
        /*
        We cross 640 mm on our way to transition.
        */
        RANGECAL_REG_TWO_THREE      = 3,
 
        /*
        From the transition all the way to just above 79".
        */
        RANGECAL_REG_THREE          = 4,
 
        /*
        From 79" to 80" as we cross 2000 mm
        */
        RANGECAL_REG_THREE_FOUR     = 5,
 
        /*
        From 80" all the way once again to transition at around 170".
        */
        RANGECAL_REG_FOUR           = 6,
 
        /*
        From 170" to 174" as we cross 4339 mm.
        */
        RANGECAL_REG_FOUR_FIVE      = 7,
 
        /*
        From transition to 224"
        */
        RANGECAL_REG_FIVE           = 8,
 
        /*
        From 224" to 228" as we cross mm.
        */
        RANGECAL_REG_FIVE_SIX       = 9,
 
        /*
        From 228" to the transition point past 300".
        */
        RANGECAL_REG_SIX            = 10,
 
        /*
        No valid data.
        */
        RANGECAL_REG_IVALID_REGION  = 11
    };

    #endregion // Enums

    #region Keyboard hook control enums

    /// <summary>
    /// These are the actions the keyboard hook can be used for.
    /// </summary>
    /// <remarks>
    /// Add actions to as appropriate.
    /// </remarks>
    public enum KeyboardAction
    {
        FocusRed,
        FocusIR,
        AutoFocus,
        MoveIncrement,
        VersionInfo
    }

    /// <summary>
    /// Flags for which actions are hooked and not passed on.
    /// </summary>
    /// <remarks>
    /// Add additional flags as needed.
    /// </remarks>
    [Flags]
    public enum KeyboardHookFlags
    {
        /// <summary>
        /// With no bits set every key is passed through.
        /// </summary>
        HookNone = 0x00,
        HookBeamSteering = 0x02,
        HookActiveFocus = 0x04,
        HookAutoFocus = 0x08,
        HookVersionInfo = 0x10,

        /// <summary>
        /// 0x1F sets bits 0x01 to 0x10; besides the four named flags it also includes bit 0x01,
        /// which has no named member, so tests against HookAll also accept that bit.
        /// </summary>
        HookAll = 0x1F
    }
    #endregion
}
