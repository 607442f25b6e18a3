/*
 * Serializable profile shapes for a member's cross-section, numbered 0 to 9 without gaps.
 */
using System;

namespace Ixrodor.Exchange.Core
{
    [Serializable]
    public enum CrossSectionType
    {
        //default
        None = 0,
        Box,
        Tube,
        I_beam,
        U_channel,
        L_angle,
        Tee,
        Trapezoid,
        Rectangular = 8,
        Round = 9,
    }
}
