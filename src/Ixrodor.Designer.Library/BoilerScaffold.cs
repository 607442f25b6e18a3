/*
 * Builds and maintains a scaffold around a boiler object. CalculateLayout turns the boiler's
 * length and width, less the side offsets, into two lists of horizontal options: an end piece on
 * each side, whole runners between them, and an optional middle filler. InitScaffold then resolves
 * materials and defaults, copies the boiler's dimensions into LayoutOptions and sets the bounding
 * path that the bays follow. CreateScaffold lays out the bay grid from those lists and turns
 * corners into connector bays, and UpdateScaffold then sets sides, planking, brackets, bracing,
 * ties, plan braces and throat-header bays. The calls are meant to run in that order:
 * CreateScaffold warns when the lists are empty, and FixBayElevations must see the bay with OrderX
 * 0 before any other bay, because that bay sets firstTargetTopElevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using LiteDB;
using Ixrodor.Exchange.Library;
using System.Linq.Expressions;
using FluentValidation;
using static Ixrodor.Designer.Core.ExtMethods;
using static Ixrodor.Exchange.Core.ExtensionMethods;
using static Ixrodor.Designer.Math3D.MathLib;

namespace Ixrodor.Designer.Library
{
  /// <summary>
  /// Scaffold structure tied to one BoilerObject, which must be set before InitScaffold and before
  /// any member that reads the boiler's length, width or outline.
  /// </summary>
  public class BoilerScaffold : Structure
	{
		/// <summary>
		/// Format string whose {0} is filled with "initializing", "building" or "updating" by the
		/// three build steps.
		/// </summary>
		private const string buildError = "Error {0} boiler scaffold";

		/// <summary>
		/// InitScaffold sets SupportChair, BaseBeam and ThroatHeader only when the boiler bottom is
		/// not flat, and leaves each null when no stock matches. Later code tests them for null, so
		/// null means "do not use".
		/// </summary>
		internal Material SupportChair;
		internal Material BaseBeam;
		internal Material ThroatHeader;
		internal Material SaddleBrace;

		/// <summary>
		/// Top elevation of the bay with OrderX 0, written by FixBayElevations. Every later bay
		/// compares its own top height against this value, so the OrderX 0 bay has to pass through
		/// FixBayElevations first.
		/// </summary>
		private double firstTargetTopElevation;


		public List<LayoutHorizontal> LengthBays = new List<LayoutHorizontal>();
		public List<LayoutHorizontal> WidthBays = new List<LayoutHorizontal>();

		public BoilerScaffold()
		{
			StructureType = Ixrodor.Exchange.Core.StructureType.Boiler;
		}

		protected BoilerScaffold(StructureData entity) : base(entity)
		{
			StructureType = Ixrodor.Exchange.Core.StructureType.Boiler;
		}

		protected BoilerScaffold(Structure other) : base(other)
		{

		}

		protected override void Initialize()
		{
			base.Initialize();
			using (SuppressEvents())
			{
				// The validator checks the offsets against BoilerObject.MaxSideOffsetValue, so
				// validation needs BoilerObject to be set.
				Validator = new BoilerScaffoldValidator();
			}
		}

		public static BoilerScaffold CreateFrom(StructureData entity)
		{
			// A null input returns null instead of throwing, so callers must check the result.
			return entity is null ? null : new BoilerScaffold(entity);
		}

		public static BoilerScaffold CreateFrom(Structure other)
		{
			return other is null ? null : new BoilerScaffold(other);
		}

		public static BoilerScaffold Fetch(ObjectId id)
		{
			// Matches on the stored id through the criteria overload below.
			return Fetch<BoilerScaffold>(x => x.id == id);
		}

		public static BoilerScaffold Fetch(Expression<Func<StructureData, bool>> criteria)
		{
			return Fetch<BoilerScaffold>(criteria);
		}

		public override int PlankStartLevel
		{
			get
			{
				// Reads 0 when DeckingOptions is null. The setter writes through
				// GetDeckingOptions() instead of the nullable property.
				return (DeckingOptions?.StartLevel).GetValueOrDefault();
			}
			set
			{
				GetDeckingOptions().StartLevel = value;
			}
		}
		/// <summary>
		/// The boiler's own flag takes precedence. Without a boiler, the stored BoilerOptions flag
		/// decides, and no options at all read as false.
		/// </summary>
		public bool FlatBottom => BoilerObject?.FlatBottom ?? LayoutOptions.BoilerOptions?.FlatBottom.GetValueOrDefault() == true;
		/// <summary>
		/// When neither the boiler nor the stored options say otherwise, a flat-bottomed boiler
		/// skips the founding system.
		/// </summary>
		public bool SkipFoundingSystem => BoilerObject?.SkipFoundingSystem ?? LayoutOptions.BoilerOptions?.SkipFoundingSystem ?? FlatBottom;



		public FxValue TopOffset
		{
			// Falls back to "0.5m" only when LayoutOptions is null. Every offset setter writes to
			// LayoutOptions directly, so it must exist before any setter runs.
			get { return LayoutOptions?.TopOffset ?? (FxValue)"0.5m"; }
			set
			{
				LayoutOptions.TopOffset = value;
				OffsetsChanged();
			}
		}
		public FxValue LeftOffset
		{
			// Each side offset falls back to WallOffset, which in turn falls back to
			// LayoutOptions.DefaultOffset and then SettingsManager.WallOffset.
			get { return LayoutOptions?.LeftOffset ?? WallOffset; }
			set
			{
				LayoutOptions.LeftOffset = value;
				OffsetsChanged();
			}
		}
		public FxValue RightOffset
		{
			get { return LayoutOptions?.RightOffset ?? WallOffset; }
			set
			{
				LayoutOptions.RightOffset = value;
				OffsetsChanged();
			}
		}
		public FxValue FrontOffset
		{
			get { return LayoutOptions?.FrontOffset ?? WallOffset; }
			set
			{
				LayoutOptions.FrontOffset = value;
				OffsetsChanged();
			}
		}
		public FxValue BackOffset
		{
			get { return LayoutOptions?.BackOffset ?? WallOffset; }
			set
			{
				LayoutOptions.BackOffset = value;
				OffsetsChanged();
			}
		}
		public FxValue WallOffset
		{
			get { return LayoutOptions?.DefaultOffset ?? SettingsManager.WallOffset; }
			set
			{
				LayoutOptions.DefaultOffset = value;

			}
		}
		public FxValue? AllOffset
		{
			get
			{
				// Only the average of the four sides is compared. For example, with a wall offset
				// of 0.5, sides of 0.4, 0.6, 0.5 and 0.5 also return 0.5, while sides of 0.5, 0.5,
				// 0.5 and 0.9 return null.
				if (Average(LeftOffset, RightOffset, FrontOffset, BackOffset) != WallOffset)
				{
					return null;
				}
				return WallOffset;
			}
			set
			{
				// The front offset is stored explicitly. Left, right and back are cleared, so they
				// read through the new default. A null value clears the default as well, and the
				// front then takes the WallOffset computed after that clear.
				LayoutOptions.DefaultOffset = value;

				LayoutOptions.FrontOffset = value ?? WallOffset;
				LayoutOptions.LeftOffset = null;
				LayoutOptions.RightOffset = null;
				LayoutOptions.BackOffset = null;
				OffsetsChanged();
			}
		}
		public BayTopTarget TopOffsetTarget
		{
			// PokeTop is the default target when nothing is stored.
			get { return LayoutOptions?.TopOffsetTarget ?? BayTopTarget.PokeTop; }
			set { LayoutOptions.TopOffsetTarget = value; }
		}
		public FxValue ActualLeftOffset
		{
			get
			{
				// The actual offsets spread the length or width that the bay layout leaves
				// uncovered. They can differ from the entered offsets; see GetActualOffset.
				return GetActualOffset(Directions3d.Left);
			}
		}
		public FxValue ActualRightOffset
		{
			get
			{
				return GetActualOffset(Directions3d.Right);
			}
		}
		public FxValue ActualFrontOffset
		{
			get
			{
				return GetActualOffset(Directions3d.Front);
			}
		}
		public FxValue ActualBackOffset
		{
			get
			{
				return GetActualOffset(Directions3d.Back);
			}
		}

		public BoilerObject BoilerObject { get; set; }

		/// <summary>
		/// Rebuilds both horizontal lists from scratch. For example, length 10000, left and right
		/// offsets 500, no bracket sides, BearerSize 1000 and RunnerSize 2000 give remain 9000,
		/// then 7000 after the two bearers. Floor gives n = 3 runners, leaving 1000. Because 1000
		/// &gt;= 609.6, a filler is inserted at index n / 2 + 1 = 2, giving bearer, runner, filler,
		/// runner, runner, bearer.
		/// </summary>
		public Result CalculateLayout()
		{
			try
			{
				// The lists are cleared first, so a recalculation replaces them instead of
				// appending. An early warning return below leaves them empty.
				LayoutOptions.HorizontalsAlong.Clear();
				LayoutOptions.HorizontalsAcross.Clear();
				// This interval is passed only to the filler's material lookup.
				var openRange = new IntervalD(-304.8, 152.4);
				// A runner material is resolved first from the runner options (beam or ledger
				// among valid runners), then by exact fit on RunnerSize. Without one the method
				// stops with a warning, and the bearer below is handled the same way.
				if (RunnerMaterial == null)
				{
					var mat = LayoutOptions.RunnerOptions.GetMaterial(MaterialLookup.ValidRunners, HorizontalTypes.Beam | HorizontalTypes.Ledger, null);
					if (mat == null)
					{
						mat = MaterialHelper.GetMaterialByLength(MaterialLookup.ValidRunners, RunnerSize, IntervalD.ExactFit);
					}
					if (mat == null)
					{
						return Notifications.AddWarning("Unable to find runner ledger material for this scaffold");
					}
					else
					{
						RunnerMaterial = mat;
					}
				}
				else if (LayoutOptions.RunnerOptions.Material == null)
				{
					RunnerMaterial = RunnerMaterial;
				}
				if (BearerMaterial == null)
				{
					// A material already set on the bearer options wins before any lookup.
					var mat = LayoutOptions.BearerOptions.Material ?? LayoutOptions.BearerOptions.GetMaterial(MaterialLookup.ValidRunners, HorizontalTypes.Beam | HorizontalTypes.Ledger, null);
					if (mat == null)
					{
						mat = MaterialHelper.GetMaterialByLength(MaterialLookup.ValidRunners, BearerSize, IntervalD.ExactFit);
					}
					if (mat == null)
					{
						return Notifications.AddWarning("Unable to find bearer ledger material for this scaffold");
					}
					else
					{
						BearerMaterial = mat;
					}
				}
				else if (LayoutOptions.BearerOptions.Material == null)
				{
					BearerMaterial = BearerMaterial;
				}
				// Unlike runner and bearer, a bracket material that cannot be found is tolerated:
				// BracketMaterial stays null and the layout continues.
				if (BracketMaterial == null)
				{
					var mat = LayoutOptions.BracketOptions.GetMaterial(MaterialLookup.SideBrackets);
					if (mat == null)
					{
						mat = MaterialHelper.GetMaterialByLength(MaterialLookup.SideBrackets, BracketSize, IntervalD.ExactFit);
					}
					if (mat != null)
					{
						BracketMaterial = mat;
					}
				}
				else if (LayoutOptions.BracketOptions.Material == null)
				{
					BracketMaterial = BracketMaterial;
				}

				var alongs = new List<HorizontalOptions>();
				var acrosses = new List<HorizontalOptions>();

				// Uses the entered offsets, not the actual ones, so the actual offsets later
				// absorb whatever this layout leaves over.
				var remain = (double)(BoilerObject.Length - LeftOffset - RightOffset);
				// The first Add is the left end and the second is the right end. Each end uses up
				// a bracket width if that side is bracketed, otherwise a bearer width.
				if (BracketSides.HasFlag(LayoutSides.Left))
				{
					remain -= BracketSize;
					alongs.Add(LayoutOptions.BracketOptions.Clone());
				}
				else
				{
					remain -= BearerSize;
					alongs.Add(LayoutOptions.BearerOptions.Clone());
				}

				if (BracketSides.HasFlag(LayoutSides.Right))
				{
					remain -= BracketSize;
					alongs.Add(LayoutOptions.BracketOptions.Clone());
				}
				else
				{
					remain -= BearerSize;
					alongs.Add(LayoutOptions.BearerOptions.Clone());
				}

				var n = Floor(remain / RunnerSize.Result(0), 0.1);
				for (var i = 0; i < n; i++)
				{
					// Inserting at i + 1 keeps every runner after the first end piece and before
					// the last one.
					alongs.Insert(i + 1, LayoutOptions.RunnerOptions.Clone());
					remain -= RunnerSize;
				}

				// A leftover below 609.6 gets no filler and stays uncovered by the list.
				if (remain >= 609.6)
				{
					var options = new HorizontalOptions()
					{
						BaySize = remain.ToFxDistance(),
						MaterialType = LayoutOptions.RunnerOptions.Material.GetHorizontalType(),
					};
					// The filler tries a tube or beam within openRange, then an exact-length
					// runner. If neither exists the filler is dropped and remain keeps the gap.
					var mat = options.GetMaterial(MaterialLookup.ValidRunners, HorizontalTypes.Tube | HorizontalTypes.Beam, openRange)
						?? MaterialHelper.GetMaterialByLength(MaterialLookup.ValidRunners, remain, IntervalD.ExactFit);
					if (mat != null)
					{
						options.SetMaterial(mat);
						// Integer n / 2 + 1 places the filler among the runners. With n = 3 it
						// lands at index 2, after the first runner.
						alongs.Insert(n / 2 + 1, options);
						remain -= options.BaySize.Result(0);
					}
				}


				// The width pass repeats the length pass, with front and back standing in for left
				// and right.
				remain = (double)(BoilerObject.Width - FrontOffset - BackOffset);
				if (BracketSides.HasFlag(LayoutSides.Front))
				{
					remain -= BracketSize;
					acrosses.Add(LayoutOptions.BracketOptions.Clone());
				}
				else
				{
					remain -= BearerSize;
					acrosses.Add(LayoutOptions.BearerOptions.Clone());
				}

				if (BracketSides.HasFlag(LayoutSides.Back))
				{
					remain -= BracketSize;
					acrosses.Add(LayoutOptions.BracketOptions.Clone());
				}
				else
				{
					remain -= BearerSize;
					acrosses.Add(LayoutOptions.BearerOptions.Clone());
				}

				n = Floor(remain / RunnerSize.Result(0), 0.1);
				for (var i = 0; i < n; i++)
				{
					acrosses.Insert(i + 1, LayoutOptions.RunnerOptions.Clone());
					remain -= RunnerSize;
				}

				if (remain >= 609.6)
				{
					var options = new HorizontalOptions()
					{
						BaySize = remain.ToFxDistance(),
						MaterialType = LayoutOptions.RunnerOptions.Material.GetHorizontalType(),
					};
					var mat = options.GetMaterial(MaterialLookup.ValidRunners, HorizontalTypes.Tube | HorizontalTypes.Beam, openRange)
						?? MaterialHelper.GetMaterialByLength(MaterialLookup.ValidRunners, remain, IntervalD.ExactFit);
					if (mat != null)
					{
						options.SetMaterial(mat);
						acrosses.Insert(n / 2 + 1, options);
						remain -= options.BaySize.Result(0);
					}
				}

				// Both lists are written only here, after both passes have succeeded.
				LayoutOptions.HorizontalsAlong.AddItems(alongs);
				LayoutOptions.HorizontalsAcross.AddItems(acrosses);

				return Result.Ok();
			}
			catch (Exception ex)
			{
				// Any exception becomes an error notification, so callers see a failed Result
				// instead of an exception.
				return Notifications.AddError("Error calculating bay layout", ex);
			}
		}

		public override Result InitScaffold()
		{
			try
			{
				if (BoilerObject == null)
				{
					// This throw is caught below and returned as an error Result.
					throw new IxrodorException("A boiler object is required");
				}
				AddRelatedCustomObject(BoilerObject);

				if (base.InitScaffold().Failed)
				{
					return Notifications.AddWarning(string.Format(buildError, "initializing"));
				}
				if (!BoilerObject.FlatBottom)
				{
					// A missing base beam, support chair or throat header only adds a material
					// warning, and setup continues with that field null.
					BaseBeam = MaterialHelper.GetMaterialByLength(MaterialLookup[MaterialGroup.BaseBeam], BoilerObject.BaseBeamSize, IntervalD.ExactFit);
					if (BaseBeam == null)
					{
						Notifications.AddMaterialWarning("boiler base beam", BoilerObject.BaseBeamSize, null);
					}

					if (!BoilerObject.SkipFoundingSystem)
					{
						// The chair is chosen by exact equality between its Angle and the boiler's
						// slope angle.
						SupportChair = MaterialLookup[MaterialGroup.SupportChairs].GetFirstOrDefault(x => x.Angle == BoilerObject.SlopeAngle);
						if (SupportChair == null)
						{
							Notifications.AddMaterialWarning("boiler support chair");
						}
					}

					if (BoilerObject.AddThroatHeaders)
					{
						var headers = MaterialLookup[MaterialGroup.ThroatHeaders].ToList();
						// The first try uses twice the exact-fit tolerance; if that finds nothing,
						// best fit is used.
						ThroatHeader = MaterialHelper.GetMaterialByLength(headers, BoilerObject.ThroatHeaderSize, IntervalD.ExactFit * 2) ?? MaterialHelper.GetMaterialByLength(headers, BoilerObject.ThroatHeaderSize, IntervalD.BestFit);
						if (ThroatHeader == null)
						{
							Notifications.AddMaterialWarning("boiler throat header", BoilerObject.ThroatHeaderSize, null);
						}
					}
				}
				// These defaults apply only when nothing is stored: planking across, plain
				// corners, and, with no side feature settings, work on the back only and no
				// guardrails.
				if (DeckingOptions?.PlankedBays == null)
				{
					GetDeckingOptions().PlankedBays = PlankedBays.Across;
				}
				if (LayoutOptions.CornerType == null)
				{
					LayoutOptions.CornerType = StructureCornerType.Corners;
				}
				if (SystemOptions.SideFeatureSettings == null)
				{
					WorkingSides = LayoutSides.Back;
					GuardrailSides = LayoutSides.None;
				}

				BoilerObject.MapToEntity();
				// The layout dimensions come from the boiler, with the scaffold height taken from
				// ScaffoldHeight.
				LayoutOptions.Length = BoilerObject.Length;
				LayoutOptions.Width = BoilerObject.Width;
				LayoutOptions.Height = BoilerObject.ScaffoldHeight;
				LayoutOptions.BoilerOptions = BoilerObject.BoilerOptions;

				// The path depends on the offsets and the outline, so it is set before the layout.
				// An existing pair of horizontal lists is kept, and the layout is rebuilt only if
				// either list is empty.
				CalculateBoundingPath();
				if (LayoutOptions.HorizontalsAlong.IsNullOrEmpty() || LayoutOptions.HorizontalsAcross.IsNullOrEmpty())
				{
					CalculateLayout();
				}

				return Result.Ok();
			}
			catch (Exception ex)
			{
				return Notifications.AddError(string.Format(buildError, "initializing"), ex);
			}
		}
		public override Result CreateScaffold()
		{
			try
			{
				// The chosen stock lengths are written back to the boiler before the bounding path
				// is recalculated, so the outline matches the materials actually picked.
				if (BaseBeam?.Length != null)
				{
					BoilerObject.BaseBeamSize = BaseBeam.Length.Value;
				}
				if (ThroatHeader?.Length != null)
				{
					BoilerObject.ThroatHeaderSize = ThroatHeader.Length.Value;
				}

				CalculateBoundingPath();

				if (base.CreateScaffold().Failed)
				{
					return Notifications.AddWarning(string.Format(buildError, "building"));
				}

				// Links this structure to the boiler; AddChildBay links each bay the same way.
				BoilerObject.AddRelatedStructure(this, new TransformLayout() { Placement = LayoutPlacement.Related });

				// Base CreateScaffold has already run at this point, so an empty layout returns a
				// warning after base building.
				if (LayoutOptions.HorizontalsAlong.IsNullOrEmpty() || LayoutOptions.HorizontalsAcross.IsNullOrEmpty())
				{
					return Notifications.AddWarning("Scaffold bay layout has not been calculated");
				}
				// Side brackets are left out of the grid. Each remaining option becomes one column
				// (along) or one row (across) of bays.
				var scaffoldAlongMaterials = LayoutOptions.HorizontalsAlong.Where(x => !MaterialHelper.IsSideBracket(x?.Material)).Select(x => x.GetMaterialLengthPair()).ToList();
				var scaffoldAcrossMaterials = LayoutOptions.HorizontalsAcross.Where(x => !MaterialHelper.IsSideBracket(x?.Material)).Select(x => x.GetMaterialLengthPair()).ToList();
				var sideBracketSides = GetActualBracketSides();
				var startX = ActualLeftOffset.Result(0);
				// Starts at the actual left offset along the bounding path. If the path yields no
				// point at that distance, BasePoint is used.
				var baseEntry = LayoutOptions.BoundingPathAlong.GetBasePointAtProjectedDistance(startX, false) ?? BasePoint;

				// A left bracket moves the first bay along the boiler length by the bracket width,
				// leaving room for it.
				if (sideBracketSides.HasFlag(LayoutSides.Left))
				{
					baseEntry = baseEntry.PolarOffset(BracketSize.Result(), BoilerObject.LengthAngle);
				}
				var bays = new List<Bay>();
				// On a sloped base with a chair, the start rises by half the chair height, because
				// SupportChairHeight defaults to a 0.5 ratio.
				double z = VerticalOptions.BelowBaseNodeHeight;

				if (!Angles.IsZero(LayoutOptions.BoundingPathAlong.GetBaseSlopeAt(baseEntry), 0.5) && HasSupportChair())
				{
					z += SupportChairHeight();
				}
				var point = baseEntry.OffsetZ(z);

				if (sideBracketSides.HasFlag(LayoutSides.Front))
				{
					point = point.PolarOffset(BracketSize.Result(), BoilerObject.WidthAngle);
				}

				// The first bay takes the first along size and the first across size, at the
				// front-left of the grid.
				var bay = ModelFactory.CreateBay(scaffoldAlongMaterials.GetFirst(), scaffoldAcrossMaterials.GetFirst(), point, BoilerObject.LengthAngle);

				// Sill boards are zeroed on each vertical and on the bay's options.
				bay.Verticals.ForEach(v =>
				{
					v.NumSillBoards = 0;
				});
				bay.VerticalOptions.SillBoards = 0;
				
				bay.ResetTransforms();

				// The bay is added and given its elevations before the loop, because
				// FixBayElevations records the reference top from the bay with OrderX 0, and the
				// bays fixed later compare against it.
				AddChildBay(bay);

				FixBayElevations(bay);

				bays.Add(bay);
				// Every further along size adds one bay to the right of the previous one, each
				// with its elevations set against the path.
				foreach (var mat in scaffoldAlongMaterials.Skip(1))
				{
					bay = ModelFactory.CreateBayAtSide(bay, LayoutSides.Right, mat.Material, mat.Length);
					AddChildBay(bay);

					FixBayElevations(bay);

					bays.Add(bay);
				}
				// Every further across size resets orderX, moves orderY on and puts one bay behind
				// each bay of the current row. The new row is then read back with GetBaysAt. These
				// rows are added without FixBayElevations.
				foreach (var mat in scaffoldAcrossMaterials.Skip(1))
				{
					orderX = 0.0;
					orderY++;
					foreach (var item in bays)
					{
						bay = ModelFactory.CreateBayAtSide(item, LayoutSides.Back, mat.Material, mat.Length);
						AddChildBay(bay);
					}
					bays = GetBaysAt(null, orderY).ToList();
				}
				if (LayoutOptions.HasConnectorCorner || sideBracketSides != LayoutSides.None)
				{
					// Each corner is handled only when there are connector corners or at least one
					// bracket side.
					foreach (var corner in TransformLayout.AllLayoutCorners.ToList())
					{
						
						var sides = corner.GetLayoutSides().ToList();
						// side holds both of the corner's sides, so HasFlag(side) is true only
						// when both are set.
						var side = sides.ToLayoutSidesEnum();

						Bay newBay = GetCornerBay(corner);
						// A corner bracketed on both sides gets a bracket bay stepped out on each
						// side in turn. Its order is then shifted half a step toward the corner,
						// for example (+0.5, +0.5) for BackRight, and this bay, not the grid
						// corner, becomes the one converted below.
						if (sideBracketSides.HasFlag(side))
						{
							var midBay = ModelFactory.CreateBayAtSide(newBay, sides[0], BracketMaterial);
							midBay = ModelFactory.CreateBayAtSide(midBay, sides[1], BracketMaterial);
							AddChildBay(midBay);
							FixBayElevations(midBay);
							midBay.Transform.Order = newBay.Transform.Order;
							switch (corner)
							{
								case LayoutCorners.BackRight:
									midBay.Transform.Order = midBay.Transform.Order.Value.Translate(0.5, 0.5);
									break;
								case LayoutCorners.BackLeft:
									midBay.Transform.Order = midBay.Transform.Order.Value.Translate(-0.5, 0.5);
									break;
								case LayoutCorners.FrontLeft:
									midBay.Transform.Order = midBay.Transform.Order.Value.Translate(-0.5, -0.5);
									break;
								case LayoutCorners.FrontRight:
									midBay.Transform.Order = midBay.Transform.Order.Value.Translate(0.5, -0.5);
									break;
							}
							midBay.LedgerSides = LayoutSides.None;

							newBay = midBay;
						}
						else if (!LayoutOptions.HasConnectorCorner || sideBracketSides.HasFlag(sides[0]) || sideBracketSides.HasFlag(sides[1]))
						{
							newBay = null;
						}

						if (newBay != null)
						{
							
							// The corner bay is swapped for a connector version. The old bay is
							// removed from ChildBays and the concept model, and its order is
							// copied to the new one.
							var connectorBay = ModelFactory.ConvertToConnectorBay(newBay);
							ChildBays.RemoveItem(newBay);
							ConceptModel.RemoveBay(newBay);
							AddChildBay(connectorBay);
							connectorBay.Transform.Order = newBay.Transform.Order;
							connectorBay.Verticals.ForEach(v => v.Skip = true);
							connectorBay.PlankDirection = AlignDirection.AlongTheLength;

							var newBasePoints = connectorBay.GetBasePoints();
							connectorBay.SideSettings[LayoutSides.Front].Skip = true;
							connectorBay.SideSettings[LayoutSides.Back].Skip = true;
							// Two corners are moved onto their neighbours, leaving three distinct
							// points. For BackRight, BackRight takes the old BackLeft point and
							// BackLeft takes the old FrontLeft point, which it then shares with
							// FrontLeft. Working sides are set only when the scaffold works both
							// of the corner's sides.
							switch (corner)
							{
								case LayoutCorners.BackRight:
									newBasePoints[LayoutCorners.BackRight] = newBasePoints[LayoutCorners.BackLeft];
									newBasePoints[LayoutCorners.BackLeft] = newBasePoints[LayoutCorners.FrontLeft];
									if (WorkingSides.HasFlag(side))
									{
										connectorBay.WorkingSides = LayoutSides.Back | LayoutSides.Right;
									}
									break;
								case LayoutCorners.BackLeft:
									newBasePoints[LayoutCorners.BackLeft] = newBasePoints[LayoutCorners.BackRight];
									newBasePoints[LayoutCorners.BackRight] = newBasePoints[LayoutCorners.FrontRight];
									if (WorkingSides.HasFlag(side))
									{
										connectorBay.WorkingSides = LayoutSides.Back | LayoutSides.Left;
									}
									break;
								case LayoutCorners.FrontLeft:
									newBasePoints[LayoutCorners.FrontLeft] = newBasePoints[LayoutCorners.FrontRight];
									newBasePoints[LayoutCorners.FrontRight] = newBasePoints[LayoutCorners.BackRight];
									if (WorkingSides.HasFlag(side))
									{
										connectorBay.WorkingSides = LayoutSides.Front | LayoutSides.Left;
									}
									break;
								case LayoutCorners.FrontRight:
									newBasePoints[LayoutCorners.FrontRight] = newBasePoints[LayoutCorners.FrontLeft];
									newBasePoints[LayoutCorners.FrontLeft] = newBasePoints[LayoutCorners.BackLeft];
									if (WorkingSides.HasFlag(side))
									{
										connectorBay.WorkingSides = LayoutSides.Front | LayoutSides.Right;
									}
									break;
							}

							connectorBay.UpdateCornerPoints(newBasePoints, true);
							if (LayoutOptions.CornerType.GetValueOrDefault() == StructureCornerType.CornerDeck)
							{
								connectorBay.IsCornerDeck = true;
							}
						}
					}
				}

				return Result.Ok();
			}
			catch (Exception ex)
			{
				return Notifications.AddError(string.Format(buildError, "building"), ex);
			}
		}
		/// <summary>
		/// Runs after the bays exist. It marks sides and planked levels, adds bracket bays,
		/// bracing, ties and plan braces, handles corners and throat headers, then rejoins bracket
		/// bays with the grid.
		/// </summary>
		public override Result UpdateScaffold()
		{
			try
			{
				if (base.UpdateScaffold().Failed)
				{
					return Notifications.AddWarning(string.Format(buildError, "updating"));
				}

				// Bays are reloaded once if the list is empty. If there are still none, the result
				// is Ok with a message, not a failure.
				if (!ChildBays.Any())
				{
					LoadChildBays();
					if (!ChildBays.Any())
					{
						return Result.Ok("No child bay to update");
					}
				}
				ModelSearch.FindAndSetAdjoiningBayLevels(ChildBays.Items, 1.0);
				var xMax = GetMaxOrderX();
				var yMax = GetMaxOrderY();
				var xMin = GetMinOrderX();
				var yMin = GetMinOrderY();
				var sideBracketSides = GetActualBracketSides();
				var sides = new Dictionary<LayoutSides, List<Bay>>();
				var corners = new Dictionary<LayoutCorners, Bay>();
				// Sides are taken from the min and max grid orders, so a corner bay lands in two
				// lists and picks up both side flags.
				foreach (var side in TransformLayout.AllLayoutSides.ToList())
				{
					switch (side)
					{
						case LayoutSides.Front:
							sides[side] = ChildBays.Where(x => x.OrderY == yMin).ToList();
							break;
						case LayoutSides.Left:
							sides[side] = ChildBays.Where(x => x.OrderX == xMin).ToList();
							break;
						case LayoutSides.Right:
							sides[side] = ChildBays.Where(x => x.OrderX == xMax).ToList();
							break;
						case LayoutSides.Back:
							sides[side] = ChildBays.Where(x => x.OrderY == yMax).ToList();
							break;
					}
					foreach (var bay in sides[side])
					{
						bay.ParentSide = bay.ParentSide.GetValueOrDefault().AddFlag(side);

						if (WorkingSides.HasFlag(side))
						{
							bay.WorkingSides = bay.WorkingSides.AddFlag(side);
						}
					}
				}
				foreach (var corner in TransformLayout.AllLayoutCorners.ToList())
				{
					// GetCornerBay can give null; the tie code below checks for it.
					var bay = GetCornerBay(corner);
					corners[corner] = bay;
				}

				ChildBays.ForEach(x =>
				{
					// Every level is unplanked first, so the rules below decide planking from
					// scratch.
					x.Levels.ForEach(b => b.IsPlanked = false);
				});
				double firstLevelZorder = 0.0;
				// The reference leg is the first left or right bay, whichever has more levels.
				var leftBay = GetSideBays(LayoutSides.Left).FirstOrDefault();
				var rightBay = GetSideBays(LayoutSides.Right).FirstOrDefault();
				if (leftBay.Levels.Count() < rightBay.Levels.Count())
				{
					leftBay = rightBay;
				}
				if (leftBay.Levels.Count() <= PlankStartLevel)
				{
					firstLevelZorder = leftBay.Levels.TopLevel.ZOrder;
				}
				else
				{
					// Levels with fewer than max(3, NodesPerLevel) nodes are skipped, then
					// PlankStartLevel more. For example, with NodesPerLevel 2 and levels of 1, 4,
					// 4 nodes, start level 1 picks the third level. If there are too few levels,
					// the top level is used.
					firstLevelZorder = leftBay.Levels.Items.SkipWhile(x => x.NodesPerLevel < Math.Max(3, NodesPerLevel)).Skip(PlankStartLevel).FirstOrDefault()?.ZOrder
						?? leftBay.Levels.TopLevel.ZOrder;
				}
				// Candidate levels are top levels, plus levels at or above the first planked level
				// that have enough nodes.
				var levels = ChildBays.Items
					.SelectMany(x => x.Levels.Where(z => z.IsTopLevel() || (z.ZOrder >= firstLevelZorder && !(z.NodesPerLevel < Math.Max(3, NodesPerLevel))))).ToList();
				// Without internal planking, only top levels of internal bays stay candidates.
				if (!DeckingOptions.InternalPlanking)
				{
					var internalLevels = GetInternalBays().SelectMany(x => x.Levels.Items).Where(x => !x.IsTopLevel()).ToList();
					levels = levels.Except(internalLevels).ToList();
				}
				// Top levels are always planked. Level2 and Level3 count levels as (ZOrder -
				// first) / NodesPerLevel: with NodesPerLevel 4 and first 8, Z 8 gives 0 (planked),
				// 12 gives 1 (not), 16 gives 2 (planked). Any other setting leaves only the top
				// levels planked.
				levels.Where(x => x.IsTopLevel()).ToList().ForEach(x => x.IsPlanked = true);
				switch (PlankedLevelsConfig)
				{
					case PlankedLevels.EveryLevel:
						levels.ForEach(x => x.IsPlanked = true);
						break;
					case PlankedLevels.Level2:
						levels = levels.Where(x => Divide(Minus(x.ZOrder, firstLevelZorder), NodesPerLevel) % 2 == 0).ToList();
						levels.ForEach(x => x.IsPlanked = true);
						break;
					case PlankedLevels.Level3:
						levels = levels.Where(x => Divide(Minus(x.ZOrder, firstLevelZorder), NodesPerLevel) % 3 == 0).ToList();
						levels.ForEach(x => x.IsPlanked = true);
						break;
				}

				// Outside generic Kwik, a plain bay whose top-level runner side is shorter than
				// its bearer side gets planks along its length.
				if (!IsGenericKwik)
				{
					foreach (var bay in ChildBays.Where(x => !x.IsConnectorBay && !x.IsBracketBay).ToList())
					{
						if (bay.Levels.TopLevel.RunnerSideSmallerThanBearerSide())
						{
							bay.PlankDirection = AlignDirection.AlongTheLength;
						}
					}
				}
				List<BracketBay> bracketBays;
				if (sideBracketSides != LayoutSides.None)
				{
					bracketBays = new List<BracketBay>();
					foreach (var side in sideBracketSides.ToList())
					{
						var mat = GetSideBracketMaterial(side);
						var bays = GetSideBays(side).Where(x => !x.IsConnectorBay).ToList();
						foreach (var bay in bays)
						{
							// Bracket levels use the same height, node and Level2 or Level3 rules
							// as planking, with a 0.0001 tolerance on the height. Top levels are
							// always kept.
							var bayLevels = bay.Levels.Where(x => GTE(x.ZOrder, firstLevelZorder, 0.0001) && (x.NodesPerLevel >=  Math.Max(3, NodesPerLevel) || x.IsTopLevel())).ToList();
							if (PlankedLevelsConfig == PlankedLevels.Level2)
							{
								bayLevels = bayLevels.Where(x => x.IsTopLevel() || Divide(Minus(x.ZOrder, firstLevelZorder), NodesPerLevel) % 2 == 0).ToList();
							}
							else if (PlankedLevelsConfig == PlankedLevels.Level3)
							{
								bayLevels = bayLevels.Where(x => x.IsTopLevel() || Divide(Minus(x.ZOrder, firstLevelZorder), NodesPerLevel) % 3 == 0).ToList();
							}
							foreach (var level in bayLevels)
							{
								level.BracketSides = level.BracketSides.AddFlag(side);
								var newBay = ModelFactory.AddBracketBay(bay, level.Index, side, mat.Material);
								// On a non-corner bay, a non-top level that receives a bracket is
								// unplanked and closed on that side.
								if (!level.IsTopLevel() && !corners.ContainsValue(level.ParentBay))
								{
									level.IsPlanked = false;
									level.CloseSides(side);
								}
								if (WorkingSides.HasFlag(side))
								{
									newBay.WorkingSides = side;
								}
								// On a corner bay, each neighbouring side without a bracket of its
								// own is added to the bracket bay's working sides.
								if (corners.ContainsValue(level.ParentBay))
								{
									if (!sideBracketSides.HasFlag(side.RightSide()))
									{
										newBay.WorkingSides = newBay.WorkingSides.AddSides(side.RightSide());
									}
									if (!sideBracketSides.HasFlag(side.LeftSide()))
									{
										newBay.WorkingSides = newBay.WorkingSides.AddSides(side.LeftSide());
									}
								}
								bracketBays.AddRange(level.GetBracketBays());
							}
						}
					}
				}	

				var baseZOrder = ChildBays.GetFirst().ZOrder;
				var bracingOptions = SystemOptions.GetBracingOptions();
				//set planes/verticals for bracing
				if (bracingOptions.FaceBraceSpacing != null || bracingOptions.LateralBraceSpacing != null)
				{
					// Each brace spacing falls back to the other. For example, a long step of 3
					// picks columns with OrderX 1, 4, 7 and so on, excluding the first and last
					// columns.
					var longStep = bracingOptions.FaceBraceSpacing ?? bracingOptions.LateralBraceSpacing.Value;
					var transStep = bracingOptions.LateralBraceSpacing ?? bracingOptions.FaceBraceSpacing.Value;
					var bays = ChildBays.Where(x => x.OrderX != xMin && x.OrderX != xMax && (x.OrderX - 1) % longStep == 0).ToList();
					// A null BraceWorkingFace counts as true; only an explicit false skips face
					// braces.
					var braceFaces = bracingOptions.BraceWorkingFace != false;
					if (braceFaces)
					{
						bays.Where(x => x.OrderY == 0).ToList().ForEach(x => x.SetVerticalBraces(LayoutSides.Front, true));
						bays.Where(x => x.OrderY == yMax).ToList().ForEach(x => x.SetVerticalBraces(LayoutSides.Back, true));
					}
					// The inner rows that get front braces are every transStep-th row, counted
					// from OrderY 1, plus the last row.
					bays = bays.Where(x => x.OrderY != 0 && (((x.OrderY - 1) % transStep == 0) || x.OrderY == yMax)).ToList();
					bays.ForEach(x => x.SetVerticalBraces(LayoutSides.Front, true));

					// The across pass mirrors the along pass, swapping rows for columns and front
					// for left.
					var bays2 = ChildBays.Where(x => x.OrderY != yMin && x.OrderY != yMax && (x.OrderY - 1) % transStep == 0).ToList();
					if (braceFaces)
					{
						bays2.Where(x => x.OrderX == 0).ToList().ForEach(x => x.SetVerticalBraces(LayoutSides.Left, true));
						bays2.Where(x => x.OrderX == xMax).ToList().ForEach(x => x.SetVerticalBraces(LayoutSides.Right, true));
					}
					bays2 = bays2.Where(x => x.OrderX != 0 && (((x.OrderX - 1) % longStep == 0) || x.OrderX == xMax)).ToList();
					bays2.ForEach(x => x.SetVerticalBraces(LayoutSides.Left, true));
				}

				//set ties
				if (TieHorizontalSpacing != 0)
				{
					var tieStep = TieHorizontalSpacing;
					if (TieVerticalSpacing == 0)
					{
						// Without a vertical tie spacing, the default is Floor of 15ft (BSSA) or
						// 26ft divided by LevelHeight. For example, 26ft over 6.5ft gives 4.
						var tieDistance = (FxValue)(DesignStandard == DesignStandard.BSSA ? "15.0ft" : "26.0ft");
						TieVerticalSpacing = Floor(tieDistance / LevelHeight);
					}
					foreach (var item in Old_Defaults.AllBaySidesArray)
					{
						var side = (LayoutSides)item;
						var step = 0;
						// Corner bays are excluded here and handled separately below. Front and
						// Right are walked in reverse.
						var sideBays = sides[side].Except(corners.Values.ToList());
						if (side == LayoutSides.Front || side == LayoutSides.Right)
						{
							sideBays = sideBays.Reverse();
						}
						foreach (var bay in sideBays)
						{
							// Every tieStep-th bay (indexes 0, 2, 4 for a step of 2) is tied on
							// the side's right-hand side. The start level is offset by the index
							// of the level nearest the first bay's ZOrder.
							if (step % tieStep == 0)
							{
								bay.GetTieOptions().VerticalSpacing = TieVerticalSpacing;
								bay.TieOptions.StartLevel = TieStartLevel + bay.Levels.Items.OrderBy(x => Math.Abs(x.ZOrder - baseZOrder)).FirstOrDefault().Index;
								bay.TieSupportSides = bay.TieSupportSides.AddSides(side.RightSide());
								bay.ResetLevelTies();
							}
							// The last bay on each side is also tied on the side itself.
							if (step == sideBays.Count() - 1)
							{
								bay.GetTieOptions().VerticalSpacing = TieVerticalSpacing;
								bay.TieOptions.StartLevel = TieStartLevel + bay.Levels.Items.OrderBy(x => Math.Abs(x.ZOrder - baseZOrder)).FirstOrDefault().Index;
								bay.TieSupportSides = bay.TieSupportSides.AddSides(side);
								bay.ResetLevelTies();
							}
							step++;
						}
					}
					if (LayoutOptions.CornerType.GetValueOrDefault() != StructureCornerType.None)
					{
						// Non-connector corners are tied on their first side, starting at
						// TieStartLevel without the offset used above.
						foreach (var pair in corners.Where(x => x.Value != null && !x.Value.IsConnectorBay).ToList())
						{
							pair.Value.GetTieOptions().VerticalSpacing = TieVerticalSpacing;
							pair.Value.TieOptions.StartLevel = TieStartLevel;
							pair.Value.TieSupportSides = pair.Key.GetLayoutSides().Item1;
							pair.Value.ResetLevelTies();
						}
					}
					if (PlanBraceConfig != PlanBraceConfig.None)
					{
						// Plan brace spacing falls back to the tie spacing, then to 0.
						var vertStep = SystemOptions.PlanBraceOptions?.VerticalSpacing
							?? SystemOptions.TieOptions?.VerticalSpacing
							?? 0;
						var bays = (PlanBraceConfig == PlanBraceConfig.Perimeter ? (IEnumerable<Bay>)GetPerimeterBays() : ChildBays.Items);
						var levlels = bays.Where(x => !x.IsConnectorBay).SelectMany(x => x.Levels.Items).Where(x => GT(x.ZOrder, baseZOrder)).ToList();
						var leg = GetBaysAt(0, 0).FirstOrDefault();
						if (leg != null)
						{
							// The reference leg is the bay at (0, 0). Every vertStep-th of its
							// tied levels marks all matching levels (within 0.1 in height, above
							// the base) for plan braces.
							var legLevels = leg.Levels.Where(x => x.TieSupportSides != LayoutSides.None).ToList();
							var num = 0;
							foreach (var level in legLevels)
							{
								if (num++ % vertStep == 0)
								{
									var newLevels = levlels.Where(x => Eq(x.ZOrder, level.ZOrder, 0.1)).ToList();
									newLevels.ForEach(x => x.AddPlanBrace = true);
									// Parity picks the Standard direction in a checkerboard: (0,0)
									// and (1,1) get it, (0,1) does not.
									newLevels.Where(x => x.ParentBay.OrderX.Truncate().IsEven() && x.ParentBay.OrderY.Truncate().IsEven() ||
										!x.ParentBay.OrderX.Truncate().IsEven() && !x.ParentBay.OrderY.Truncate().IsEven()).ToList()
										.ForEach(x => x.PlanBraceDirection = HeadDirection.Standard);
								}
							}
						}
					}
				}
				// With None or FullReach corners, each corner bay is removed. FullReach first adds
				// brackets into the corner from the corner's planked levels: each is looked up on
				// the side opposite the corner's second side, and the bracket faces that second
				// side.
				if (LayoutOptions.CornerType.GetValueOrDefault() == StructureCornerType.None || LayoutOptions.CornerType.GetValueOrDefault() == StructureCornerType.FullReach)
				{
					foreach (var corner in TransformLayout.AllLayoutCorners.ToList())
					{
						
						var bay = GetCornerBay(corner);
						if (LayoutOptions.CornerType == StructureCornerType.FullReach)
						{
							var cornerSides = corner.GetLayoutSides().ToList();
							var adjSides = cornerSides.Select(x => x.OppositeSide()).ToList();
							var adjSide = adjSides[1];
							var cornerLevels = bay.Levels.Where(x => x.IsPlanked).Select(x => x.AdjoiningLevels?.GetValueOrDefault(adjSide, null)?.FirstOrDefault()?.Level).FilterNulls().ToList();
							var adjBay = bay.AdjoiningBays[adjSides[0]].GetFirst();
							// The bay adjoining across the side opposite the first corner side
							// gets its joining side marked as working.
							if (adjBay != null)
							{
								adjBay.Bay.WorkingSides = adjBay.Bay.WorkingSides.AddSides(adjBay.Side);
							}
							var newBays = new List<Bay>();
							foreach (var level in cornerLevels)
							{
								level.BracketSides = level.BracketSides.AddSides(adjSide.OppositeSide());
								var newBay = level.AddBracketBay(adjSide.OppositeSide(), BracketMaterial);
								if (!level.ParentBay.ParentSide.HasFlag(newBay.ParentSide))
								{
									level.ParentBay.ParentSide = level.ParentBay.ParentSide.GetValueOrDefault().AddSides(newBay.SupportSide);
								}
								// Each new bracket bay takes the removed corner's grid order.
								newBay.OrderX = bay.OrderX;
								newBay.OrderY = bay.OrderY;
								if (newBay.SideBracketSides.ToList().Contains(cornerSides[0].OppositeSide()))
								{
									newBay.WorkingSides = cornerSides[0].OppositeSide();
								}
								if (WorkingSides.HasFlag(cornerSides[0]))
								{
									newBay.WorkingSides = newBay.WorkingSides.AddSides(cornerSides[0]);
								}
								if (WorkingSides.HasFlag(cornerSides[1]))
								{
									newBay.WorkingSides = newBay.WorkingSides.AddSides(cornerSides[1]);
								}
								newBays.Add(newBay);
							}
						}
						if (bay != null)
						{
							ChildBays.RemoveItem(bay);
							ConceptModel.RemoveBay(bay);
						}
					}
				}
				// Throat-header bays are built only for a sloped bottom with a header material.
				// They are planked at the base only, with all sides and verticals skipped and no
				// base jacks.
				if (!BoilerObject.FlatBottom && ThroatHeader != null)
				{
					var throatHeaderPoints = BoilerObject.GetThroatHeaderPoints();
					var throatHeaderSize = BoilerObject.ThroatHeaderSize;
					var tubeThroatHeader = MaterialLookup.FindLedgerOrTube(throatHeaderSize, IntervalD.ExactFit, IntervalD.TubeTol);
					var throatHeaderSpacing = BoilerObject.ThroatHeaderSpacing;
					var tubeHeaderSpacing = MaterialLookup.FindLedgerOrTube(throatHeaderSpacing, IntervalD.ExactFit, IntervalD.TubeTol);

					var basethroat = ModelFactory.CreateBay(throatHeaderPoints.First().Item1, tubeThroatHeader, tubeHeaderSpacing);
					basethroat.Levels.RemoveLevel(null);
					basethroat.PlankDirection = AlignDirection.AlongTheLength;
					basethroat.PlankType = PlankType;
					basethroat.BaseJackSides = LayoutCorners.None;
					basethroat.SideSettings.ForEach(x =>
					{
						x.Skip = true;
					});
					basethroat.Verticals.ForEach(x =>
					{
						x.Skip = true;
					});
					basethroat.Levels.BaseLevel.IsPlanked = true;
					AddChildBay(basethroat);
					basethroat.Transform.Order = new Vector3(-1, -1, -1);
					// With N header points, one base bay plus N - 2 more gives N - 1 bays. For
					// example, 5 points give 4 bays, each set behind the previous one.
					for (var i = 0; i < throatHeaderPoints.Count - 2; i++)
					{
						//we have started at the end of the first bay
						basethroat = ModelFactory.CreateBayAtSide(basethroat, LayoutSides.Back, overrideLength: null);
						AddChildBay(basethroat);
						basethroat.Transform.Order = new Vector3(-1, -1, -1);
					}
				}

				// Bracket bays are collected again from every child bay, including those added for
				// FullReach corners, before they are added to the model and rejoined.
				bracketBays = ChildBays.Items.SelectMany(x => x.BracketBays).ToList();
				bracketBays.ForEach(ConceptModel.AddBayItem);

				ModelSearch.RejoinBays(ChildBays.Items.Union(bracketBays).ToList(), true, false);

				foreach (var bay in bracketBays)
				{
					// A bracket on an unplanked level gets guardrails on its support side.
					if (!bay.ParentBayLevel.IsPlanked)
					{
						bay.SetGuardrails(bay.SupportSide, true, true);
					}
				}

				if (sideBracketSides != LayoutSides.None)
				{
					//extend connections
					foreach (var bay in ChildBays.Where(x => x.IsConnectorBay).ToList())
					{
						// With brackets present, each bay next to a connector bay has its
						// guardrail setting updated on the joining side.
						foreach (var pair in bay.AdjoiningBays.SelectMany(x => x.Value))
						{
							pair.Bay.SetGuardrails(pair.Side, false, true);
						}
					}
				}

				return Result.Ok();
			}
			catch (Exception ex)
			{
				return Notifications.AddError(string.Format(buildError, "updating"), ex);
			}
		}
		private void RejoingAndSave()
		{
			Save();
			//these steps rejoin bays that are extended
			ModelSearch.RejoinBays(ChildBays.Items, true, false);
			ModelSearch.RejoinBays(ChildBays.Items, true, false);
			Save();
		}

		protected override void AddChildBay(Bay bay)
		{
			// Each added bay is tagged with this structure's Id and linked to the boiler, so
			// BoilerObject must be set.
			base.AddChildBay(bay);

			bay.GroupTag = Id.ToString();
			BoilerObject.AddRelatedBay(bay, new TransformLayout() { Placement = LayoutPlacement.Related });
		}
		protected void FixBayElevations(Bay bay)
		{
			// a bay made beside another carries its corners' node and jack settings: each corner starts from the bay's base
			bay.Verticals.ForEach(x => { x.VerticalOptions?.BaseExtraNodes = null; x.VerticalOptions?.BaseJackHeight = null; });
			// Heights are read at the front-left and front-right base jack points on the bounding
			// path, which runs along the front edge. The back corners reuse them, so a bay's base
			// slopes only along the length.
			var basePointMap = bay.Verticals.GetBaseJackPoints();
			var leftHeight = LayoutOptions.BoundingPathAlong.GetBasePointAt(basePointMap[LayoutCorners.FrontLeft]).Z;
			var rightHeight = LayoutOptions.BoundingPathAlong.GetBasePointAt(basePointMap[LayoutCorners.FrontRight]).Z;
			var leftSlope = LayoutOptions.BoundingPathAlong.GetBaseSlopeAt(basePointMap[LayoutCorners.FrontLeft]);
			var rightSlope = LayoutOptions.BoundingPathAlong.GetBaseSlopeAt(basePointMap[LayoutCorners.FrontRight]);
			// Without a chair, a side sloped beyond the 0.5 tolerance gets block jacks carrying
			// that slope on both of its corners. With a chair, the side is raised by half the
			// chair height instead.
			if (!HasSupportChair())
			{
				if (!Angles.IsZero(leftSlope, 0.5))
				{
					bay.Verticals[LayoutCorners.FrontLeft].BaseJackType = JackType.Block;
					bay.Verticals[LayoutCorners.BackLeft].BaseJackType = JackType.Block;
					bay.Verticals[LayoutCorners.FrontLeft].VerticalOptions.BaseSlope = FxValue.CreateAngle(leftSlope);
					bay.Verticals[LayoutCorners.BackLeft].VerticalOptions.BaseSlope = FxValue.CreateAngle(leftSlope);
				}
				if (!Angles.IsZero(rightSlope, 0.5))
				{
					bay.Verticals[LayoutCorners.FrontRight].BaseJackType = JackType.Block;
					bay.Verticals[LayoutCorners.BackRight].BaseJackType = JackType.Block;
					bay.Verticals[LayoutCorners.FrontRight].VerticalOptions.BaseSlope = FxValue.CreateAngle(rightSlope);
					bay.Verticals[LayoutCorners.BackRight].VerticalOptions.BaseSlope = FxValue.CreateAngle(rightSlope);
				}
			}
			else
			{
				if (!Angles.IsZero(leftSlope, 0.5))
				{
					leftHeight += SupportChairHeight();
				}
				if (!Angles.IsZero(rightSlope, 0.5))
				{
					rightHeight += SupportChairHeight();
				}
			}
			var newBaseHeights = new Dictionary<LayoutCorners, double>()
			{
				{ LayoutCorners.FrontLeft, leftHeight },
				{ LayoutCorners.BackRight, rightHeight },
				{ LayoutCorners.FrontRight, rightHeight },
				{ LayoutCorners.BackLeft, leftHeight },
			};
			// Both corners use the lower of the two top heights.
			var newTopHeight = Min(LayoutOptions.BoundingPathAlong.GetTopPointAt(basePointMap[LayoutCorners.FrontLeft]).Z, LayoutOptions.BoundingPathAlong.GetTopPointAt(basePointMap[LayoutCorners.FrontRight]).Z);
			var newTopHeights = new Dictionary<LayoutCorners, double>()
				{
					{ LayoutCorners.FrontLeft, newTopHeight },
					{ LayoutCorners.BackRight, newTopHeight },
					{ LayoutCorners.FrontRight, newTopHeight },
					{ LayoutCorners.BackLeft, newTopHeight },
				};

			if (bay.OrderX == 0)
			{
				firstTargetTopElevation = newTopHeight;
				// For example, top 12000, bases 1000 and 1200, and below-base height 300 give
				// 10500. If the top level has 2 guardrail nodes at 500 spacing, that becomes 9500,
				// unless the target name matches "Level".
				var newTotalHeight = newTopHeight - Max(newBaseHeights[LayoutCorners.FrontLeft], newBaseHeights[LayoutCorners.FrontRight]) - bay.BelowBaseNodeHeight;
				if (!TopOffsetTarget.ToString().HasString("Level", true, true))
				{
					newTotalHeight -= bay.Levels.TopLevel.GetMaxNumGuardrailNodes() * bay.NodeSpacing_v;
				}

				// The reference bay's levels are rebuilt from the new total height before its base
				// is set.
				bay.Levels.RemoveLevel(null);
				bay.NodesPerLevel = NodesPerLevel;
				bay.SetTotalLevelHeight(newTotalHeight);
				bay.SetBaseElevations(newBaseHeights, BaseOffsetTarget);
			}
			else
			{
				// A later bay changes its top only if its top differs from the reference by more
				// than one vertical node spacing; its base is always reset.
				if (Abs(newTopHeight - firstTargetTopElevation) > NodeSpacing_v)
				{
					bay.SetTopElevations(newTopHeights, TopOffsetTarget);
				}
				bay.SetBaseElevations(newBaseHeights, BaseOffsetTarget);
			}
		}

		public void OffsetsChanged()
		{
			// The actual offsets derive from the stored ones, so both sets are raised together.
			RaisePropertiesChanged("BackOffset", "FrontOffset", "LeftOffset", "RightOffset", "AllOffset");
			RaisePropertiesChanged("ActualBackOffset", "ActualFrontOffset", "ActualLeftOffset", "ActualRightOffset");
		}
		public FxValue GetOffset(LayoutSides side)
		{
			// Falls back from the stored per-direction offset to the default offset, then to
			// WallOffset.
			return LayoutOptions.GetOffset(side.ToDirection3d()) ?? LayoutOptions.DefaultOffset ?? WallOffset;
		}
		public FxValue GetOffset(Directions3d side)
		{
			switch(side)
			{
				case Directions3d.Top: return TopOffset;
				case Directions3d.Bottom: return LayoutOptions.BaseOffset ?? FxValue.ZeroDistance;
				case Directions3d.Left: return LeftOffset;
				case Directions3d.Right: return RightOffset;
				case Directions3d.Front: return FrontOffset;
				case Directions3d.Back: return BackOffset;
			}
			// Directions not listed above fall through to the stored lookup.
			return LayoutOptions.GetOffset(side) ?? LayoutOptions.DefaultOffset ?? WallOffset;
		}
		public FxValue GetActualOffset(Directions3d side)
		{
			// Whatever length the layout leaves uncovered goes to the unlocked side, or half to
			// each side. For example, length 10000, layout 8500 and offsets of 500 leave extra
			// 500, giving 750 on each side, or 1000 on the right when the left is locked.
			var locked = LayoutOptions.LockedSides ?? Directions3d.None;
			if (side == Directions3d.Left || side == Directions3d.Right)
			{
				var bLength = BoilerObject?.Length;
				// Without boiler dimensions or a layout, the entered offset is returned unchanged.
				if (bLength == null || LayoutOptions.HorizontalsAlong.IsNullOrEmpty())
				{
					return GetOffset(side);
				}
				var left = GetOffset(Directions3d.Left).Result(0);
				var right = GetOffset(Directions3d.Right).Result(0);
				var extra = BoilerObject.Length.Result(0) - LayoutOptions.GetActualLength().Result(0);
				extra -= left + right;
				if (locked.HasFlag(Directions3d.Left))
				{
					right += extra;
				}
				else if (locked.HasFlag(Directions3d.Right))
				{
					left += extra;
				}
				else
				{
					left += extra / 2;
					right += extra / 2;
				}
				return (side == Directions3d.Left ? left : right).ToFxDistance();
			}
			if (side == Directions3d.Front || side == Directions3d.Back)
			{
				var bLength = BoilerObject?.Width;
				if (bLength == null || LayoutOptions.HorizontalsAcross.IsNullOrEmpty())
				{
					return GetOffset(side);
				}

				var front = GetOffset(Directions3d.Front).Result(0);
				var back = GetOffset(Directions3d.Back).Result(0);
				var extra = BoilerObject.Width.Result(0) - LayoutOptions.GetActualWidth().Result(0);
				extra -= front + back;
				if (locked.HasFlag(Directions3d.Front))
				{
					back += extra;
				}
				else if (locked.HasFlag(Directions3d.Back))
				{
					front += extra;
				}
				else
				{
					front += extra / 2;
					back += extra / 2;
				}
				return (side == Directions3d.Front ? front : back).ToFxDistance();
			}
			return GetOffset(side);
		}
		public double GetActualLegOffset(Directions3d side)
		{
			// Adds the end bracket to the offset. Before a layout exists it adds BracketSize for a
			// bracketed side; afterwards it adds the length of the end option when that option is
			// a side bracket. For example, 750 plus 300 gives 1050.
			var offset = (double)GetActualOffset(side);
			if ((side == Directions3d.Left || side == Directions3d.Right) && LayoutOptions.HorizontalsAlong.IsNullOrEmpty() ||
				(side == Directions3d.Front || side == Directions3d.Back) && LayoutOptions.HorizontalsAcross.IsNullOrEmpty())
			{
				if (!BracketSize.IsEmptyOrZero() && BracketSides.HasFlag(side.ToLayoutSides()))
				{
					offset += BracketSize;
				}
			}
			else
			{
				var options = side switch
				{
					Directions3d.Bottom => null,
					Directions3d.Top => null,
					Directions3d.Left => LayoutOptions.HorizontalsAlong.GetFirst(),
					Directions3d.Front => LayoutOptions.HorizontalsAcross.GetFirst(),
					Directions3d.Right => LayoutOptions.HorizontalsAlong.GetLast(),
					Directions3d.Back => LayoutOptions.HorizontalsAcross.GetLast(),
					_ => null,
				};

				if (options != null &&
					options.MaterialType == HorizontalTypes.SideBracket)
				{
					offset = Add(offset, options.Length.GetValueOrDefault());
				}
			}
			return offset;
		}
		
		public IEnumerable<(Vector3, Vector3)> GetBaseBeamPoints()
		{
			var points = new List<(Vector3, Vector3)>();
			// Recalculates the bounding path first, and returns an empty list for a flat bottom or
			// zero slope height.
			CalculateBoundingPath();
			if (FlatBottom || BoilerObject.SlopeHeight.IsZero())
			{
				return points;
			}
			// Beam lines run parallel to the second base segment, stepped across the width by the
			// cumulative option lengths. For example, 1000, 2000 and 1000 give lines at 0, 1000,
			// 3000 and 4000. A leading bracket is skipped but its width still counts.
			var baseLine = LayoutOptions.BoundingPathAlong.GetBasePath().Segments[1];
			double added = 0;
			foreach (var option in LayoutOptions.HorizontalsAcross.Items)
			{
				if (option.MaterialType != HorizontalTypes.SideBracket || added != 0)
				{
					points.Add((baseLine.A.PolarOffset(added, BoilerObject.WidthAngle), baseLine.B.PolarOffset(added, BoilerObject.WidthAngle)));
				}
				added += option.Length.Result(0);
			}
			// A trailing bracket gets no closing line after the loop.
			if (LayoutOptions.HorizontalsAcross.GetLast()?.MaterialType != HorizontalTypes.SideBracket)
			{
				// the back line of standards
				points.Add((baseLine.A.PolarOffset(added, BoilerObject.WidthAngle), baseLine.B.PolarOffset(added, BoilerObject.WidthAngle)));
			}

			return points;
		}
		public IEnumerable<(Vector3, Vector3)> GetSupportChairPoints()
		{
			var points = new List<(Vector3, Vector3)>();
			if (BoilerObject.FlatBottom || BoilerObject.BaseBeamSize.IsEmptyOrZero())
			{
				return points;
			}
			// Base jack bottoms are taken from the combined verticals that are not skipped.
			var basePoints = VerticalGroup.CombinedVerticals(ChildBays.Items.SelectMany(x => x.Verticals.Items).Where(x => !x.Skip))
				.FilterNulls().Select(x => x.BaseVertical).Where(x => x.HasBaseJack).Select(x => x.GetBaseJackBottom()).ToList();

			var baseLine = LayoutOptions.BoundingPathAlong.GetBasePath();
			// The post is half the chair height divided by the tangent of the slope, taken in
			// radians. For example, 300 gives 150, and at a 45° slope the post is 150.
			var post = SupportChairHeight() / Math.Tan(BoilerObject.SlopeAngle);

			foreach (var point in basePoints)
			{
				var baseSeg = baseLine.SegmentAt(baseLine.VerticalProject(point));
				var angle = baseSeg.AngleFromXY();
				if (!Angles.IsZero(angle, 0.5))
				{
					var p1 = point.SetZ(baseSeg.Project(baseLine.VerticalProject(point)).Z);
					// A negative segment angle reverses the offset along the length.
					var p2 = p1.PolarOffset(post, angle < 0 ? BoilerObject.LengthAngle + Math.PI : BoilerObject.LengthAngle);
					points.Add((p1, p2));
				}
			}

			return points;
		}
		/// <summary>
		/// Sets the bounding path along the boiler length from its outline, on the scaffold's front edge (the front offset from
		/// the front wall): the base follows the hopper slopes (over the base beams when set), the top runs the top offset
		/// below the roof and the nose.
		/// </summary>
		private void CalculateBoundingPath()
		{
			if (BoilerObject == null)
			{
				return;
			}
			// Outline points are shifted across the width by the actual front offset, which
			// depends on the across layout, so the path can change once the layout is calculated.
			// Keys up to 1.0 form the base; higher keys form the top in reverse, lowered by
			// TopOffset.
			var outline = BoilerObject.GetOutlinePoints(!BoilerObject.SkipFoundingSystem).ToDictionary(x => x.Key, x => x.Value.PolarOffset(ActualFrontOffset.Result(0), BoilerObject.WidthAngle));
			var path = LayoutOptions.BoundingPathAlong ?? (LayoutOptions.BoundingPathAlong = new BoundingPathOptions());
			path.BasePathPoints = outline.Where(x => x.Key <= 1.0).Select(x => x.Value).ToList();
			path.TopPathPoints = outline.Where(x => x.Key > 1.0).Reverse().Select(x => x.Value.OffsetZ(-TopOffset.Result(0))).ToList();
		}

		/// <summary>
		/// Needs both a founding system and a chosen chair.
		/// </summary>
		private bool HasSupportChair() => !BoilerObject.SkipFoundingSystem && SupportChair != null;
		private double SupportChairHeight(double centerOffsetRatio = 0.5)
		{
			if (!HasSupportChair())
			{
				return 0.0;
			}
			// A chair without a height counts as 1ft, then the ratio (0.5 by default) is applied.
			return (SupportChair.Height ?? (FxValue)"1ft").Result(0) * centerOffsetRatio;
		}

		private class BoilerScaffoldValidator : AbstractValidator<BoilerScaffold>
		{
			public BoilerScaffoldValidator()
			{
				// Each entered side offset may not exceed the boiler's maximum side offset. An
				// actual offset below 0 is only a warning.
				RuleFor(x => x.LeftOffset).Must((x, y) => x.BoilerObject.MaxSideOffsetValue >= y)
					.WithMessage(x => "Left offset cannot be more than " + x.BoilerObject.MaxSideOffsetValue.DisplayFormula() + ".");
				RuleFor(x => x.RightOffset).Must((x, y) => x.BoilerObject.MaxSideOffsetValue >= y)
					.WithMessage(x => "Right offset cannot be more than " + x.BoilerObject.MaxSideOffsetValue.DisplayFormula() + ".");
				RuleFor(x => x.FrontOffset).Must((x, y) => x.BoilerObject.MaxSideOffsetValue >= y)
					.WithMessage(x => "Top offset cannot be more than " + x.BoilerObject.MaxSideOffsetValue.DisplayFormula() + ".");
				RuleFor(x => x.BackOffset).Must((x, y) => x.BoilerObject.MaxSideOffsetValue >= y)
					.WithMessage(x => "Bottom offset cannot be more than " + x.BoilerObject.MaxSideOffsetValue.DisplayFormula() + ".");
				RuleFor(x => x.ActualLeftOffset).Must(x => x >= 0).WithMessage(x => "Scaffold is outside boiler structure").WithSeverity(Severity.Warning);
				RuleFor(x => x.ActualRightOffset).Must(x => x >= 0).WithMessage(x => "Scaffold is outside boiler structure").WithSeverity(Severity.Warning);
				RuleFor(x => x.ActualFrontOffset).Must(x => x >= 0).WithMessage(x => "Scaffold is outside boiler structure").WithSeverity(Severity.Warning);
				RuleFor(x => x.ActualBackOffset).Must(x => x >= 0).WithMessage(x => "Scaffold is outside boiler structure").WithSeverity(Severity.Warning);

			}
		}
	}
}
