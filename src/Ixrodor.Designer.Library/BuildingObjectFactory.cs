/*
 * Turns building objects into parts and adds them to this collection. AddBuildingPart picks a
 * builder by the object's runtime type and reports any failure as an error notification instead of
 * throwing. Each builder starts from CreateBuildingPart, which copies the shared settings,
 * elevation, parent link and part mods. It then fills in the dimensions for that shape and adds
 * the part. A parent is found among parts already in the collection, so parents must be added
 * before their children.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    public class BuildingObjectFactory: PartCollection
    {
        #region Methods
        public void AddBuildingPart(BuildingObject customObject)
        {
            try
            {
                // Objects that match no case are skipped without any notification. A null object
                // matches no type pattern, so nothing happens.
                switch (customObject)
                {
                    // A CurvedWallObject is also accepted where a WallObject is expected, so its
                    // case has to come before the wall case or the plain wall builder would take
                    // it.
                    case CurvedWallObject c:
                        this.CreateCurvedWall(c);
                        break;
                    case WallObject w:
                        this.CreateWall(w);
                        break;
                    case TankObject t:
                        this.CreateTank(t);
                        break;
                    case PipeObject p:
                        this.CreatePipe(p);
                        break;
                    case SlabObject p:
                        this.CreateSlab(p);
                        break;
                    case SphereObject p:
                        this.CreateSphere(p);
                        break;
                    case DomeObject p:
                        this.CreateDome(p);
                        break;
                    case ConeObject p:
                        this.CreateCone(p);
                        break;
                    case BeamObject p:
                        this.CreateBeam(p);
                        break;
                    case BoilerObject b:
                        this.CreateBoiler(b);
                        break;
                    case BuildingGroup p:
                        this.CreateBuildingGroup(p);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The error names the object's ObjectType if one is set and falls back to the
                // runtime class name otherwise. The exception is not rethrown, so one failed
                // object does not stop the caller from adding the next.
                this.Notifications.AddError($"Error adding building object '{customObject.ObjectType?.ToString() ?? customObject.GetType().Name}'", ex);
            }
        }

        /// <summary>
        /// Builds the common part without adding it to the collection; each caller finishes the
        /// part and then adds it. The width, thickness, length and height set here are defaults
        /// that the shape builders may replace.
        /// </summary>
        private Part CreateBuildingPart(BuildingObject obj, CustomObjectTypes objectType)
        {
            var part = Part.CreateBuildingPart(objectType, null);
            part.CustomObject = obj;
            part.CustomObjectType = obj.ObjectType;
            part.LayerName = obj.LayerName;
            part.Color3d = obj.Color3d;
            part.Visibility = obj.Visibility;
            part.PlanShapeId = obj.PlanShapeId;
            part.CustomOptions.Width = obj.Width;
            part.CustomOptions.Thickness = obj.Thickness;
            part.CustomOptions.Length = obj.Length;
            part.CustomOptions.Height = obj.Height;
            part.Transform = Transform.CreateFrom(obj.Transform.CloneEntity());
            // Site parts keep their raw Z. All others are raised by the resolved reference
            // elevation: if RefElevation gives 3, a start point at Z 0 becomes Z 3.
            part.StartPoint = obj.StartPoint.OffsetZ(objectType == CustomObjectTypes.Site ? 0 : obj.RefElevation.Result(0d));
            part.EndPoint = obj.EndPoint.OffsetZ(objectType == CustomObjectTypes.Site ? 0 : obj.RefElevation.Result(0d));
            part.AddRelatedCustomObject(obj);
            if (obj.ParentId != null)
            {
                // The parent is the first existing part whose related items include an entry with
                // the object's ParentId. If no such part has been added yet, null is passed to
                // SetParentPart.
                var parent = this.Items.FirstOrDefault(x => x.RelatedItems.Any(y => y.id == obj.ParentId));
                part.SetParentPart(parent);
            }
            // PartMods is replaced only when the object has at least one mod, so objects without
            // mods keep the part's default list.
            if (obj.PartMods != null && obj.PartMods.Any())
            {
                part.PartMods = new PartModList();
                foreach (var item in obj.PartMods.Items)
                {
                    // Part numbers are compared after upper-casing both sides, so "ab-1" matches a
                    // catalog entry "AB-1".
                    var material = Material.Fetch(x => x.partNo.ToUpper() == item.PartNumber.ToUpper());
                    if(material != null)
                    {
                        // A catalog match takes its part number, id and description from the
                        // catalog, while the quantity still comes from the object.
                        part.PartMods.AddItem(new PartMod() { PartNumber = material.PartNumber, MaterialId = material.Id, Description = material.Description, Quantity = item.Quantity });
                    }
                    else
                    {
                        // With no catalog match, the mod's own entity data is copied as it stands.
                        part.PartMods.AddItem(PartMod.CreateFrom(item.Entity));
                    }
                }
            }
            return part;
        }

        private Part CreateWall(WallObject wall)
        {
            Part instance = this.CreateBuildingPart(wall, CustomObjectTypes.Wall);
            instance.CustomOptions.RefDimension = wall.RefLineOffset;
            // Top points get the same elevation offset as the base points, so a sloped top keeps
            // its height relative to the base.
            instance.TopStartPoint = wall.TopStartPoint.OffsetZ(wall.RefElevation.Result(0d));
            instance.TopEndPoint = wall.TopEndPoint.OffsetZ(wall.RefElevation.Result(0d));

            AddItem(instance);

            return instance;
        }
        private Part CreateCurvedWall(CurvedWallObject wall)
        {
            // Reuses the full wall setup, then retags the part as a curved wall. It adds the
            // radius and takes its rotation from the wall's own transform.
            Part instance = this.CreateWall(wall);
            instance.CustomObjectType = CustomObjectTypes.CurvedWall;
            instance.CustomOptions.Radius = wall.Radius;
            instance.Transform.Rotation = wall.Transform.Rotation;
            
            AddItem(instance);

            return instance;
        }

        private Part CreateTank(TankObject tank)
        {
            Part instance = this.CreateBuildingPart(tank, CustomObjectTypes.Tank);
            instance.CustomOptions.StartCapType = tank.StartCapType;
            instance.CustomOptions.EndCapType = tank.EndCapType;
            // The end cap height is stored in EndOffset.
            instance.CustomOptions.EndOffset = tank.EndCapHeight;

            AddItem(instance);

            return instance;
        }

        private Part CreatePipe(PipeObject pipe)
        {
            Part instance = this.CreateBuildingPart(pipe, CustomObjectTypes.Pipe);
            instance.CustomOptions.Thickness = pipe.Thickness;
            // For pipes, Width holds the outside diameter and Height holds the inside diameter,
            // replacing the generic values copied earlier.
            instance.CustomOptions.Width = pipe.OutsideDiameter;
            instance.CustomOptions.Height = pipe.InsideDiameter;
            // The chained assignment sets both StartOffset and RefDimension to the reference line
            // offset.
            instance.CustomOptions.StartOffset = instance.CustomOptions.RefDimension = pipe.RefLineOffset;
            instance.CustomOptions.SlopeAngle = pipe.Angle;
            instance.CustomOptions.CurveSwitch = pipe.CustomOptions.CurveSwitch;

            AddItem(instance);

            return instance;
        }

        private Part CreateSlab(SlabObject slab)
        {
            // An invalid slab yields null and nothing is added. AddBuildingPart ignores the return
            // value, so this happens silently.
            if (!slab.IsValid)
                return null;

            Part instance = this.CreateBuildingPart(slab, CustomObjectTypes.Slab);
            // The four corners replace the start and end points set by CreateBuildingPart. P0 and
            // P1 form the start edge, while P2 maps to TopEndPoint and P3 to TopStartPoint,
            // keeping the corners in order around the outline.
            instance.StartPoint = slab.P0.OffsetZ(slab.RefElevation.Result(0d));
            instance.EndPoint = slab.P1.OffsetZ(slab.RefElevation.Result(0d));
            instance.TopEndPoint = slab.P2.OffsetZ(slab.RefElevation.Result(0d));
            instance.TopStartPoint = slab.P3.OffsetZ(slab.RefElevation.Result(0d));
            instance.CustomOptions.Thickness = slab.Thickness;

            AddItem(instance);
            return instance;
        }

        private Part CreateSphere(SphereObject sphere)
        {
            Part instance = this.CreateBuildingPart(sphere, CustomObjectTypes.Sphere);
            // The sphere's size is carried in Width as its diameter.
            instance.CustomOptions.Width = sphere.Diameter;
            instance.CustomOptions.Thickness = sphere.Thickness;
            
            AddItem(instance);
            return instance;
        }

        private Part CreateDome(DomeObject dome)
        {
            Part instance = this.CreateBuildingPart(dome, CustomObjectTypes.Dome);
            instance.CustomOptions.Width = dome.BaseDiameter;
            instance.CustomOptions.Height = dome.Height;
            instance.CustomOptions.Thickness = dome.Thickness;
            
            AddItem(instance);
            return instance;
        }

        private Part CreateCone(ConeObject cone)
        {
            Part instance = this.CreateBuildingPart(cone, CustomObjectTypes.Dome);
            instance.CustomOptions.Width = cone.BaseDiameter;
            instance.CustomOptions.Height = cone.Height;
            instance.CustomOptions.Thickness = cone.Thickness;
            // EndWidth holds the top diameter, so Width and EndWidth together describe the taper.
            instance.CustomOptions.EndWidth = cone.TopDiameter;

            AddItem(instance);
            return instance;
        }

        private Part CreateBeam(BeamObject beam)
        {
            Part instance = this.CreateBuildingPart(beam, CustomObjectTypes.Beam);
            instance.CustomOptions.Width = beam.Width;
            instance.CustomOptions.Height = beam.Height;
            instance.CustomOptions.Thickness = beam.Thickness;
            instance.CustomOptions.EndWidth = beam.EndWidth;
            instance.CustomOptions.SectionType = beam.SectionType;
            instance.CustomOptions.SectionAlignment = beam.SectionAlignment;
            // The draft angle is stored in SlopeAngle, the same field pipes use for their angle.
            instance.CustomOptions.SlopeAngle = beam.DraftAngle;
            instance.CustomOptions.SectionRotation = beam.SectionRotation;
            instance.CustomOptions.RefDimension = beam.RefLineOffset;

            AddItem(instance);
            return instance;
        }

        private Part CreateBoiler(BoilerObject boiler)
        {
            // Boilers get only the shared settings and are stored with the LoadModel object type.
            Part instance = this.CreateBuildingPart(boiler, CustomObjectTypes.LoadModel);

            AddItem(instance);
            return instance;
        }

        private Part CreateBuildingGroup(BuildingGroup obj)
        {
            // Creating the group as a Site part means its points are not offset by reference
            // elevation. PartClass then marks the part as a building group.
            Part instance = this.CreateBuildingPart(obj, CustomObjectTypes.Site);
            instance.PartClass = PartGroups.BuildingGroup;

            AddItem(instance);
            return instance;
        }

        #endregion
    }

}
