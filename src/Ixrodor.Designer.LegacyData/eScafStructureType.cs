/*
 * Flag-marked structure kinds; StraightRun is 3, sharing Birdcage's bit 2 plus bit 1, so a
 * StraightRun value also tests true for Birdcage.
 */
using System;

namespace Ixrodor.Designer.LegacyData
{
    [Flags]
    public enum eScafStructureType
    {
        Rectangular = 0,
        Birdcage = 2,
        StraightRun = 3,
        Round = 4,
        StairTower = 8,
        Boiler = 16,
        Rolling = 32,
        Hanging = 64,
        Cantilever = 128,
        Gable = 1024,
        Bridge = 2048,
        Buttress = 4096,
    }
}
