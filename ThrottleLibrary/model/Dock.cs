/*
 * Bit flags. Full sets both bits, so a test for Width also matches Full.
 */
using System;

namespace ThrottleLibrary.model
{
    [Flags]
    public enum Dock
    {
        None = 0,
        Width = 1,
        Height = 2,
        Full = Width | Height
    }
}
