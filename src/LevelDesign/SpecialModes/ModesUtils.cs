/*
 * Lookup tables for special modes: ModeMap gives the component type that LevelBuilder adds for a
 * mode, and NameMap gives its display name. A mode needs a ModeMap entry before it can be used for
 * a special level.
 */
using System;
using System.Collections.Generic;

namespace LevelDesign.SpecialModes
{
    public static class ModesUtils
    {
        public static readonly Dictionary<Mode, Type> ModeMap = new Dictionary<Mode, Type>()
        {
            {Mode.Big, typeof(GiantMode)},
            {Mode.Moon, typeof(MoonGravityMode)},
            {Mode.MegaJump, typeof(MegaJumpMode)},
            {Mode.BigHead, typeof(BigHeadMode)},
            {Mode.GoPro, typeof(GoProMode)}
        };
        
        public static readonly Dictionary<Mode, string> NameMap = new Dictionary<Mode, string>()
        {
            {Mode.Big, "Giant Race"},
            {Mode.Moon, "Moon Gravity"},
            {Mode.MegaJump, "Mega Jump"},
            {Mode.BigHead, "Big Head"},
            {Mode.GoPro, "Head Cam"}
        };
    }
}
