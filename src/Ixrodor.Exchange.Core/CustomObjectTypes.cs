/*
 * Flags for kinds of custom model objects. BuildingObject is bit 2 and Group is bit 1, and each
 * building shape adds one higher bit to BuildingObject. Room, LoadModel, Site and Structure sit on
 * bits 20 to 23.
 */
using System;

namespace Ixrodor.Exchange.Core
{
    [Serializable, Flags]
    public enum CustomObjectTypes
    {
        BeamObject = Beam,
        BoilerObject = Boiler,
        Building = BuildingObject,
        ConeObject = Cone,
        CurvedWallObject = CurvedWall,
        DomeObject = Dome,
        PipeObject = Pipe,
        SPHERE_GEOMETRY_TYPE = Sphere,
        SlabObject = Slab,
        SphereObject = Sphere,
        TANK_TYPE = Tank,
        TankObject = Tank,
        WallObject = Wall,
        Custom = 0,
        Group = 1,
        BuildingObject = 1 << 1,
        /// <summary>
        /// BuildingGroup is 3. Wall is 6 (2 + 4), so a test for the BuildingObject flag on any
        /// shape from Wall to Boiler is true.
        /// </summary>
        BuildingGroup = BuildingObject + Group,
        Wall = BuildingObject + 4,
        Pipe = BuildingObject + 8,
        Tank = BuildingObject + 16,
        Sphere = BuildingObject + 32,
        Dome = BuildingObject + 64,
        Slab = BuildingObject + 128,
        Beam = BuildingObject + 256,
        Cone = BuildingObject + 512,
        CurvedWall = BuildingObject + 1024,
        PipeElbow = BuildingObject + 2048,
        Boiler = BuildingObject + 4096,
        /// <summary>
        /// Room is (1 &lt;&lt; 20) | 2 | 1 = 1048579, so it also tests positive for both
        /// BuildingObject and Group.
        /// </summary>
        Room = 1 << 20 | BuildingObject | 1,
        LoadModel = 1 << 21,
        Site = 1 << 22,
        Structure = 1 << 23,
    }
}
