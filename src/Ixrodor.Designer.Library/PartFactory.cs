/*
 * Creates scaffold parts from points or PartInfo records and adds them to the inherited part
 * collection: horizontals, access verticals with their pins, braces and toe-boards. The adders
 * classify each part and set its custom options. For tube materials given a clamp material, they
 * shift the part sideways and add swivel clamp parts at both shifted ends. AddHorizontal also
 * records each horizontal's requested endpoints in a shared concurrent dictionary, which
 * GetHorizontalsAt searches later. The single-part adders throw only when the material is missing;
 * any other exception is reported through Notifications, and the horizontal and vertical adders
 * then return null. AddToeBoardParts runs one task per level height and awaits them all.
 */
using System;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using LiteDB;
using Math = System.Math;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Library;
using EnumExtentions = Ixrodor.Exchange.Core.EnumExtentions;

namespace Ixrodor.Designer.Library 
{
   public class PartFactory : PartCollection
	{
		/// <summary>
		/// Equality ignores direction and allows a tolerance of 50 on each point, so a segment A→B
		/// equals B→A and equals a segment whose ends are each within tolerance.
		/// </summary>
		private struct HorizontalSegment : IEquatable<HorizontalSegment>
		{
			public HorizontalSegment(Vector3 p1, Vector3 p2)
			{
				P1 = p1;
				P2 = p2;
			}
			public Vector3 P1 { get; set; }
			public Vector3 P2 { get; set; }
			public bool Equals(HorizontalSegment other)
			{
				return (P1.IsEqual(other.P1,50) && P2.IsEqual(other.P2,50)) || (P1.IsEqual(other.P2,50) && P2.IsEqual(other.P1,50));
			}
		}

		/// <summary>
		/// Keyed by part Id. Entries are added only by AddHorizontal and hold the endpoints as
		/// first created, before any reversal or offset.
		/// </summary>
		private ConcurrentDictionary<ObjectId, HorizontalSegment> horizontalSegments = new ConcurrentDictionary<ObjectId, HorizontalSegment>();

		public Material SwivelClamp { get; set; }
		public Material RightAngleClamp { get; set; }


		/// <summary>
		/// Scans every recorded segment, so a query matches in either direction. It returns a
		/// deferred filter over GetItems for the matching Ids.
		/// </summary>
		public IEnumerable<Part> GetHorizontalsAt(Vector3 p1, Vector3 p2)
		{
			if (horizontalSegments.IsNullOrEmpty()) return Enumerable.Empty<Part>();
			HorizontalSegment hs = new HorizontalSegment(p1, p2);
			List<ObjectId> ids = horizontalSegments.Where(x => x.Value.Equals(hs)).Select(x => x.Key).ToList();
			if (!ids.IsNullOrEmpty())
			{
				return GetItems().Where(x => ids.Contains(x.Id));
			}
			return Enumerable.Empty<Part>();
		}

		public Part AddHorizontal(Vector3 start, Vector3 end, Material material, IBayElementModel level, LayoutSides parentSide, bool isGuardrail = false, bool isBearer = false)
		{
			return AddHorizontal(new PartInfo(start, end, material, level, parentSide), isGuardrail, isBearer);
		}

		public Part AddHorizontal(PartInfo partInfo, bool isGuardrail = false, bool isBearer = false, Material clampMaterial = null)
		{
			if (partInfo?.material == null) throw new ArgumentException("Horizontal material cannot be null");
			try
			{
				// The angle comes from the requested start-to-end direction and is computed before
				// any reversal. The tube offset below reuses it.
				double angle = new Segment3(partInfo.startPoint.GetValueOrDefault(), partInfo.endPoint.GetValueOrDefault()).XYAngle();
				Part part = partInfo.CreatePart();
				part.PartClass = PartGroups.Horizontals;
				// Recorded before the bracket reversal and the tube offsets, so GetHorizontalsAt
				// matches the requested endpoints, not the final ones.
				horizontalSegments.TryAdd(part.Id, new HorizontalSegment(part.StartPoint,part.EndPoint));
				if (MaterialHelper.IsSideBracket(partInfo.material)) //HACK
				{
					part.CustomOptions.HorizontalType = HorizontalTypes.Ledger | HorizontalTypes.IsSupportBracket;
					BayLevel level = partInfo.relatedElement as BayLevel;
					if (level != null && level.ParentBay.IsBracketBay)
					{
						LayoutSides supportSide = ((BracketBay)level.ParentBay).SupportSide;
						// On a bracket bay, a side bracket is flipped unless its direction is
						// within 1 degree of the support side's normal angle. For example, if the
						// normal is 90° and the part was drawn at 270°, start and end are swapped.
						if (!MathLib.Angles.AreEqual(level.ParentBay.GetSideNormalAngle(supportSide), angle, MathLib.DegreesToRadians(1)))
						{
							part.StartPoint = partInfo.endPoint.GetValueOrDefault();
							part.EndPoint = partInfo.startPoint.GetValueOrDefault();
						}
					}
				}
				else if (MaterialHelper.IsBridgingBeam(partInfo.material))
				{
					part.CustomOptions.HorizontalType = HorizontalTypes.IsBridgingLift;
				}
				else if (isGuardrail)
				{
					part.CustomOptions.HorizontalType = MaterialHelper.IsFrameGuardrail(partInfo.material) ? HorizontalTypes.IsFrameGuardrail : HorizontalTypes.IsMetalGuardrail;
				}

				// A guardrail takes priority over a bearer. A part that is neither is a runner.
				if (isGuardrail)
				{
					part.CustomOptions.HorizontalUse = HorizontalUse.IsGuardrail;
				}
				else if (isBearer)
				{
					part.CustomOptions.HorizontalUse = HorizontalUse.IsBearer;
				}
				else
				{
					part.CustomOptions.HorizontalUse = HorizontalUse.IsRunner;
				}

				AddItem(part);

				if (MaterialHelper.IsTube(partInfo.material) && clampMaterial != null)
				{
					// Both ends move 50 at angle − π/2, which is to the right of the travel
					// direction, keeping the part parallel to its drawn line.
					part.StartPoint = part.StartPoint.PolarOffset(50, angle - MathLib.Pi / 2);
					part.EndPoint = part.EndPoint.PolarOffset(50, angle - MathLib.Pi / 2);

					LayoutSides side = partInfo.parentSide.GetValueOrDefault();

					// The ternary applies to the whole OR. Bearers and parts on a Left or Back
					// side drop 25 in Z; others rise 25. For example, a runner on the Front side
					// rises while a bearer on it drops.
					var parallelOffset = isBearer || (side.HasFlag(LayoutSides.Left) || side.HasFlag(LayoutSides.Back)) ?  -1 : 1;

					part.StartPoint = part.StartPoint.OffsetZ(parallelOffset*25);
					part.EndPoint = part.EndPoint.OffsetZ(parallelOffset*25);


					// One PartInfo is reused. Only startPoint changes between the two CreatePart
					// calls, giving one clamp at each shifted end.
					PartInfo clamp = new PartInfo
									 {
										 startPoint = part.StartPoint,
										 material = clampMaterial,
										 parentPart = part,
										 relatedElement = partInfo.relatedElement,
										 partGroup = PartGroups.ClampSwivel,
										 parentSide = partInfo.parentSide
									 };
					AddItem(clamp.CreatePart());
					clamp.startPoint = part.EndPoint;
					AddItem(clamp.CreatePart());
				}

				// Ordinary horizontals get their type from the material here. This runs after the
				// clamp step, and the earlier branches only set a type for brackets, bridging
				// beams and guardrails.
				if(!isGuardrail && !MaterialHelper.IsSideBracket(partInfo.material) && !MaterialHelper.IsBridgingBeam(partInfo.material))
					part.CustomOptions.HorizontalType = MaterialHelper.GetHorizontalType(partInfo.material);

				return part;
			}
			catch (Exception x)
			{
				Notifications.AddError("Error adding horizontal part at " + partInfo.GetElementAddress(), x);
				return null;
			}

		}

		public Part AddAccessVertical(Vector3 basePoint, Material material, BayLevel level)
		{
			return AddAccessVertical(new PartInfo { startPoint = basePoint, material = material, relatedElement = level });
		}

		public Part AddAccessVertical(PartInfo partInfo)
		{
			if (partInfo?.material == null) throw new ArgumentException("Access vertical material cannot be null");
			try
			{
				// Later lines dereference level directly. A relatedElement that is not a BayLevel
				// ends in the catch, which reports the error and returns null.
				BayLevel level = partInfo.relatedElement as BayLevel;
				Material material = partInfo.material;

				// A material without a vertical type is treated as OneFoot.
				VerticalType trimType = material.CustomOptions.VerticalType ?? VerticalType.OneFoot;
				// Hybrid verticals take node distances from the bay's vertical options and fall
				// back to the settings defaults. Other verticals use 100mm at the top and one node
				// spacing at the base.
				FxValue topOffset = material.MaterialGroup == MaterialGroup.HybridVertical ? level?.ParentBay?.VerticalOptions?.TopNodeDistance ?? SettingsManager.TopNodeDistance : (FxValue)"100mm";
				FxValue baseOffset = material.MaterialGroup == MaterialGroup.HybridVertical ? level.ParentBay?.VerticalOptions?.BaseNodeDistance ?? SettingsManager.BaseNodeDistance : level.NodeSpacing;
				Vector3 startPoint = partInfo.startPoint.GetValueOrDefault();
				// Hybrid and OneFoot verticals start one top offset above the given base point.
				// Tower access verticals start one node spacing lower and carry two node spacings
				// of base offset. Any other trim type keeps the given point.
				if (material.MaterialGroup == MaterialGroup.HybridVertical || trimType == VerticalType.OneFoot)
				{
					startPoint = startPoint.OffsetZ(topOffset);
				}
				else if(trimType.HasFlag(VerticalType.TowerAccess))
				{
					// The top offset is the material's length difference, with a minimum of 100.
					topOffset = MathLib.Max(material.ActualLengthDiff(), 100).ToFxDistance();
					baseOffset = level.NodeSpacing * 2;
					startPoint = startPoint.OffsetZ(-level.NodeSpacing_v); //Tower access uses the offset to move up one node
				}

				Part part = partInfo.CreatePart();
				part.StartPoint = startPoint;
				part.PartClass = PartGroups.Verticals;

				part.CustomOptions.StartOffset = baseOffset;
				part.CustomOptions.EndOffset = topOffset;
				part.CustomOptions.Spacing = level.NodeSpacing;
				// The end point sits above the start by the material's actual length. That length
				// is evaluated with the nominal length plus the top offset as its argument.
				part.EndPoint = part.StartPoint.OffsetZ(material.ActualLength.Result((double)(material.Length.Result() + topOffset)));
				AddItem(part);

				if (material.MaterialGroup == MaterialGroup.HybridVertical || trimType.HasFlag(VerticalType.PowerTrim))
				{
					// A pin is looked up among access vertical materials by its Pin option value.
					Material pin = DbContextManager.Default.MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Pin.ToString()));
					if (pin == null)
					{
						// With no pin material, the first Connection material is used instead. It
						// is added as an Access part 50 below the vertical's start and has no end
						// point set.
						pin = DbContextManager.Default.MaterialLookup[MaterialGroup.Connection].FirstOrDefault();
						if (pin != null)
						{
							var accessPin = Part.CreatePart(PartGroups.Access, pin);
							accessPin.SystemType = level.SystemType;
							accessPin.StartPoint = part.StartPoint.OffsetZ(-50);
							AddItem(accessPin);
						}
					}
					else
					{
						var accessPin = Part.CreatePart(PartGroups.Pins, pin);
						accessPin.SystemType = level.SystemType;
						// The pin is placed one pin length below the vertical's start, with its
						// end equal to its start.
						accessPin.StartPoint = part.StartPoint.OffsetZ(-pin.Length.Result());
						accessPin.EndPoint = accessPin.StartPoint;
						AddItem(accessPin);
					}
				}
				return part;
			}
			catch (Exception x)
			{
				Notifications.AddError("Error adding access vertical at " + partInfo.GetElementAddress(), x);
				return null;
			}
		}

		public void AddBrace(Vector3 start, Vector3 end, Material brace, Material clamp, IBayElementModel relatedElement, LayoutSides parentSide)
		{
			AddBrace(new PartInfo(start, end, brace, relatedElement, parentSide), clamp);
		}

		public void AddBrace(PartInfo partInfo, Material clampMaterial = null,bool isPlanBrace = false, double xyOffset = 0)
		{
			if (partInfo?.material == null) throw new ArgumentException("Brace material cannot be null");
			try
			{
				BayLevel level = partInfo.relatedElement as BayLevel;

				//Search for existing braces at that location
				if (Items.Any(x => x.StartPoint.IsEqual(partInfo.startPoint.Value, 25) && x.EndPoint.IsEqual(partInfo.endPoint.Value, 25) && x.Material == partInfo.material))
				{
					return; //Don't add duplicates
				}

				Part part = partInfo.CreatePart();
				part.PartClass = isPlanBrace ? PartGroups.XBrace : PartGroups.Braces;
				AddItem(part);
				// This is the full, unnormalized segment, taken before any offset. A parallel
				// shift would not change its width or height anyway.
				var unitVector = new Segment3(part.StartPoint, part.EndPoint);
				// Tubes with no explicit offset shift by minus the tube diameter along angle +
				// π/2. With a diameter of 48, for example, a brace drawn along +X moves 48 toward
				// −Y.
				if (xyOffset == 0 && MaterialHelper.IsTube(part.Material)) xyOffset = -AppSettings.Default.TubeDia.Result(0);
				if (xyOffset != 0)
				{
					double angle = unitVector.XYAngle();
					part.StartPoint = part.StartPoint.PolarOffset(xyOffset, angle + Math.PI / 2);
					part.EndPoint = part.EndPoint.PolarOffset(xyOffset, angle + Math.PI / 2);
				}

				if(isPlanBrace)
				{
					part.CustomOptions.HorizontalUse = HorizontalUse.IsPlanBrace;
					// Plan braces take their size from the level's runner and bearer lengths
					// instead of their own geometry.
					part.CustomOptions.Length = level.GetRunnerLength().ToFxDistance();
					part.CustomOptions.Width = level.GetBearerLength().ToFxDistance();
				}
				else
				{ 
					part.CustomOptions.Length = unitVector.Width().ToFxDistance();
					part.CustomOptions.Height = unitVector.Height().ToFxDistance();
					// The tilt comes from height over length. For example, a brace 2000 long and
					// 2000 high gets π/4.
					part.RotationY = Math.Atan2(part.Height, part.Length);
				}
				part.GroupTag = part.Id.ToString();

				//Add clamps
				if (MaterialHelper.IsTube(part.Material) && clampMaterial != null)
				{
					PartInfo clamp = new PartInfo
					{
						startPoint = part.StartPoint,
						material = clampMaterial,
						parentPart = part,
						relatedElement = partInfo.relatedElement,
						partGroup = PartGroups.ClampSwivel,
						parentSide = partInfo.parentSide
					};
					AddItem(clamp.CreatePart());
					clamp.startPoint = part.EndPoint;
					AddItem(clamp.CreatePart());
				}
			}
			catch (Exception x)
			{
				Notifications.AddError("Error adding brace at " + partInfo.GetElementAddress(), x);
			}
		}

		public async Task<IEnumerable<Part>> AddToeBoardParts(IEnumerable<Bay> bays)
		{
			// Only active levels with at least one toe-board side in buildable bays are used. They
			// are grouped by ZOrder, so each task handles every level at one height.
			var levels = bays.Where(x => x.CanBeBuilt())
				.SelectMany(x => x.Levels.GetItems()
					.Where(b => b.IsActive && b.ToeBoardSides != 0))
				.GroupBy(x => x.ZOrder).ToList();


			List<Task> tasks = new List<Task>();
			foreach (var grp in levels)
			{
				tasks.Add(Task.Run( () =>
				{
					foreach (BayLevel level in grp)
					{
						foreach (LayoutSides side in level.ToeBoardSides.ToList())
						{
							try
							{
								if (level.ParentBay.IsSideTooSmall(side)) continue;
								var face = level.SideSettings.GetFaceOrParent(side);
								if(!face.IsActive)continue;
								double sideLength = level.GetSideLength(side);
								// The first guardrail horizontal related to the level is used,
								// whatever side it is on.
								Part sideGuardrail = GetRelatedParts(level, PartGroups.Horizontals)
									.Where(x => x.CustomOptions.HorizontalUse == HorizontalUse.IsGuardrail)
									.FirstOrDefault();
								// A frame guardrail flagged NoToeBoards suppresses the toe-board
								// only when the side has no local toe-board setting.
								if (!level.SideSettings.GetSideFeatureLocalValue(SideFeature.ToeBoard, side).HasValue)
								{
									if (MaterialHelper.IsFrameGuardrail(sideGuardrail?.Material))
									{
										if((sideGuardrail.Material.CustomOptions.GuardrailFeature ?? GuardrailFeature.None).HasFlag(GuardrailFeature.NoToeBoards)) continue; //Hack to allow negating toeboards on certain guardrails
									}
								}
								
								var toeboardLength = sideLength;
								// Sides shorter than 6 inches are skipped unless the face sets a
								// toe-board locally.
								if (toeboardLength < 6.inch() && !face.GetFeatureLocalValue(SideFeature.ToeBoard).HasValue) continue;
								var position = LayoutPosition.Center;
								var splitSide = face.GuardrailSplitSide ?? LayoutPosition.Center;
								// On a side with gate or mobile outside access, the toe-board is
								// pushed to the access placement side, defaulting to Right.
								if ((level.OutsideAccessType.ToString().HasString("Gate") || level.OutsideAccessType == OutsideLadderAccessTypes.Mobile) && level.HasOutsideLadderAccess() &&
									level.GetOutsideAccessSide() == side)
								{
									position = level.GetOutsideAccessPlacementSide() ?? LayoutPosition.Right;
									if (splitSide != position)
									{
										// If the guardrail split is on another side, the length is
										// the length of a runner on this side that is at least 12
										// inches shorter than the side, taking the larger of its
										// point distance and its nominal length. Without such a
										// runner, the length is the side minus the outside access
										// size.
										var runnerAtSide = GetRelatedParts(level, PartGroups.Horizontals).ToList().Where(x => x.ParentSide == side).FirstOrDefault(x => x.Length < toeboardLength - 12.inch());
										if (runnerAtSide != null)
										{
											toeboardLength = (Math.Max(runnerAtSide.StartPoint.DistanceTo(runnerAtSide.EndPoint), (double)runnerAtSide.Length));
										}
										else
										{
											toeboardLength = toeboardLength - (level.DeckAccessOptions?.OutsideAccessSize.Result() ?? 0);
										}
									}
								}
								else if (splitSide != LayoutPosition.Center && face.GuardrailSplitOptions != null)
								{
									// For a split guardrail, the length is the split bay size,
									// falling back to the full side length. The toe-board is
									// placed opposite the split.
									toeboardLength = face.GuardrailSplitOptions.BaySize.Result(sideLength);
									position = splitSide.OppositeSide();
								}
								ToeBoardType toeboardType = level.SideSettings.GetToeBoardType(side);
								// Search order: an exact fit of the requested type. Failing that,
								// a non-KickMesh type warns on straight bays only, then tries
								// KickMesh as an exact fit and then as the best larger size. A
								// KickMesh request tries its own best larger size.
								Material material = MaterialLookup.FindToeBoard(toeboardLength, toeboardType, IntervalD.ExactFit);
								if (material == null)
								{
									if (toeboardType != ToeBoardType.KickMesh)
									{
										if (level.ParentBay.IsStraightBay()) Notifications.AddMaterialWarning(toeboardType.GetDescription() + " toeboard", toeboardLength, level);
										material = MaterialLookup.FindToeBoard(toeboardLength, ToeBoardType.KickMesh, IntervalD.ExactFit) ?? MaterialLookup.FindToeBoard(toeboardLength, ToeBoardType.KickMesh, IntervalD.BestOver);
										toeboardType = ToeBoardType.KickMesh;
									}
									else
									{
										material = MaterialLookup.FindToeBoard(toeboardLength, toeboardType, IntervalD.BestOver);
									}
								}
							
								if (material == null)
								{
									Notifications.AddMaterialWarning(toeboardType.GetDescription() + " toeboard", toeboardLength, level);
									continue;
								}

								Vector3 start = level.GetSideStartNode(side, level.BaseNodeOffset);
								Vector3 end = level.GetSideEndNode(side, level.BaseNodeOffset);

								Part tb = Part.CreatePart(PartGroups.Toeboards, material);
								tb.SystemType = level.SystemType;
								tb.AddRelatedElement(level);
								tb.AddRelatedElement(face);
								tb.ParentSide = side;
								// Center spans the whole side. Left runs toeboardLength from the
								// start node, and Right ends at the end node. For example, on a
								// 3000 side a 2000 Right board starts 2000 back from the end along
								// the side angle.
								if (position == LayoutPosition.Center)
								{
									tb.StartPoint = start;
									tb.EndPoint = end;
								}
								else
								{
									double angle = level.ParentBay.GetSideAngle(side);
									if (position == LayoutPosition.Left)
									{
										tb.StartPoint = start;
										tb.EndPoint = start.PolarOffset(toeboardLength, angle);
									}
									else
									{
										tb.StartPoint = end.PolarOffset(-toeboardLength, angle);
										tb.EndPoint = end;
									}
								}

								// A toe-board is added only if no existing toe-board has equal
								// base points. This avoids duplicates where neighbouring levels
								// share a side.
								if (!GetPartsOfType(PartGroups.Toeboards).Any(x => x.BasePointsEqual(tb)))
								{
									AddItem(tb);
								}
							}
							catch (Exception x)
							{
								Notifications.AddError("Error adding toe-boards to " + side.GetDescription() + " of " + level.GetElementAddress(),
									x);
							}
						}
					}
				}));
			}
			//Wait for all task threads to complete
			await Task.WhenAll(tasks.ToArray());
			// Returns the whole collection, not only the toe-boards added here.
			return Items;
		}
	}
}
