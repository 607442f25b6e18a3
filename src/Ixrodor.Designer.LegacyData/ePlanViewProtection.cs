/*
 * Bit-flag plan view locks; LockDelete | LockTransform gives 3.
 */
using System;

namespace Ixrodor.Designer.LegacyData
{
    [Flags]
    public enum ePlanViewProtection
    {
        None = 0,
        LockDelete = 1,
        LockTransform = 2
    }
}
