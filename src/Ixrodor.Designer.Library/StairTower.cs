/*
 * Builds and edits a stair tower: a structure made of stair bays, with landing bays beside them,
 * whose settings are stored in a StairOptions object and read back through properties with
 * fallback defaults. CreateScaffold first runs the base build, then picks a compact, 8-leg compact
 * or full-bay builder from the leg count and tower type. The builders add child bays through
 * AddChildBay, which copies the tower's stair options into each bay. UpdateScaffold, AddLevel and
 * RemoveTopLevel change the existing bays and then call RejoinBays, which saves, rejoins the bays
 * and saves again. Many layout choices hang on level index parity, so stairs and planking
 * alternate level by level.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ixrodor.Designer.Library
{
	public class StairTower : Structure
	{
		/// <summary>
		/// Format string for every error and warning here; the argument is a verb, so "building"
		/// gives "Error building stair-tower".
		/// </summary>
		private const string buildError = "Error {0} stair-tower";

		public StairTower()
		{
			this.StructureType = new StructureType?(Ixrodor.Exchange.Core.StructureType.StairTower);
		}

		/// <summary>
		/// Builds from stored data and marks the structure as a stair tower, as the public
		/// constructor does.
		/// </summary>
		protected StairTower(StructureData entity) : base(entity)
		{
			this.StructureType = new StructureType?(Ixrodor.Exchange.Core.StructureType.StairTower);
		}

		/// <summary>
		/// Copy constructor; unlike the other two constructors it does not set StructureType
		/// itself.
		/// </summary>
		protected StairTower(Structure other) : base(other)
		{
		}

		/// <summary>
		/// Returns null for null data rather than throwing.
		/// </summary>
		public static StairTower CreateFrom(StructureData entity)
		{
			StairTower result;
			if (entity != null)
			{
				result = new StairTower(entity);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public static StairTower CreateFrom(Structure other)
		{
			StairTower result;
			if (other != null)
			{
				result = new StairTower(other);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Loads a single stair tower whose stored id matches the one given.
		/// </summary>
		public static StairTower Fetch(ObjectId id)
		{
			return Structure.Fetch<StairTower>((StructureData x) => x.id == id);
		}

		public static StairTower Fetch(Expression<Func<StructureData, bool>> criteria)
		{
			return Structure.Fetch<StairTower>(criteria);
		}

		public StairMaterialSet MaterialSet { get; set; }

		/// <summary>
		/// Child bays flagged as stair bays; the query runs again on each enumeration, so it
		/// reflects bays added since.
		/// </summary>
		public IEnumerable<Bay> StairBays
		{
			get
			{
				return from x in ChildBays
					   where x.IsStairBay
					   select x;
			}
		}

		public IEnumerable<Bay> LandingBays
		{
			get
			{
				return from x in ChildBays
					   where x.IsStairLandingBay
					   select x;
			}
		}

		/// <summary>
		/// First stair bay whose parent side includes Bottom. In compact and stacked layouts the
		/// single stair bay has Top and Bottom set, so this and StairBay_T return the same bay.
		/// </summary>
		public Bay StairBay_B
		{
			get
			{
				return this.StairBays.FirstOrDefault((Bay x) => x.ParentSide.HasFlag(LayoutSides.Bottom));
			}
		}

		/// <summary>
		/// Null when no stair bay has Top in its parent side, which UpdateScaffold checks before
		/// using it.
		/// </summary>
		public Bay StairBay_T
		{
			get
			{
				return this.StairBays.FirstOrDefault((Bay x) => x.ParentSide.HasFlag(LayoutSides.Top));
			}
		}

		public IEnumerable<Bay> LeftLandingBays
		{
			get
			{
				// A landing bay with no parent side set is never counted on either side.
				return this.LandingBays.Where(delegate (Bay x)
				{
					LayoutSides? parentSide = x.ParentSide;
					return parentSide != null && parentSide.GetValueOrDefault().HasFlag(LayoutSides.Left);
				});
			}
		}

		public IEnumerable<Bay> RightLandingBays
		{
			get
			{
				return this.LandingBays.Where(delegate (Bay x)
				{
					LayoutSides? parentSide = x.ParentSide;
					return parentSide != null && parentSide.GetValueOrDefault().HasFlag(LayoutSides.Right);
				});
			}
		}

		public Bay LandingBay_TL
		{
			get
			{
				// Corner lookups only match bays that were given a ParentCorner, which the
				// full-bay builder sets only when there are two landing bays per side.
				return this.LandingBays.FirstOrDefault(delegate (Bay x)
				{
					LayoutCorners? parentCorner = x.ParentCorner;
					return parentCorner != null && parentCorner.GetValueOrDefault().HasFlag(LayoutCorners.TopLeft);
				});
			}
		}

		public Bay LandingBay_BL
		{
			get
			{
				return this.LandingBays.FirstOrDefault(delegate (Bay x)
				{
					LayoutCorners? parentCorner = x.ParentCorner;
					return parentCorner != null && parentCorner.GetValueOrDefault().HasFlag(LayoutCorners.BottomLeft);
				});
			}
		}

		public Bay LandingBay_TR
		{
			get
			{
				return this.LandingBays.FirstOrDefault(delegate (Bay x)
				{
					LayoutCorners? parentCorner = x.ParentCorner;
					return parentCorner != null && parentCorner.GetValueOrDefault().HasFlag(LayoutCorners.TopRight);
				});
			}
		}

		public Bay LandingBay_BR
		{
			get
			{
				return this.LandingBays.FirstOrDefault(delegate (Bay x)
				{
					LayoutCorners? parentCorner = x.ParentCorner;
					return parentCorner != null && parentCorner.GetValueOrDefault().HasFlag(LayoutCorners.BottomRight);
				});
			}
		}

		public override Material RunnerMaterial
		{
			get
			{
				// System options win; the stair-bay runner from the stair options is only used
				// when the system options give no runner material.
				return ((base.SystemOptions != null) ? base.SystemOptions.RunnerMaterial : null) ?? ((this.StairOptions != null) ? ((this.StairOptions.StairBayRunner != null) ? this.StairOptions.StairBayRunner.Material : null) : null);
			}
			set
			{
				base.RunnerMaterial = value;
				// The setter writes to both places so the getter gives the same value whichever
				// source it reads.
				this.GetStairOptions().GetStairBayRunner().SetMaterial(value, null, false);
			}
		}

		public override Material BearerMaterial
		{
			get
			{
				return ((base.SystemOptions != null) ? base.SystemOptions.BearerMaterial : null) ?? ((this.StairOptions != null) ? ((this.StairOptions.StairBayBearer != null) ? this.StairOptions.StairBayBearer.Material : null) : null);
			}
			set
			{
				base.BearerMaterial = value;
				this.GetStairOptions().GetStairBayBearer().SetMaterial(value, null, false);
			}
		}

		public Material LeftRestBayMaterial
		{
			get
			{
				return (this.StairOptions != null) ? ((this.StairOptions.LeftRestBayOptions != null) ? this.StairOptions.LeftRestBayOptions.Material : null) : null;
			}
			set
			{
				this.GetStairOptions().GetLeftRestBayOptions().SetMaterial(value, null, false);
			}
		}

		public Material RightRestBayMaterial
		{
			get
			{
				// Falls back to the left rest-bay material when no right one is set, so setting
				// only the left value covers both sides.
				return ((this.StairOptions != null) ? ((this.StairOptions.RightRestBayOptions != null) ? this.StairOptions.RightRestBayOptions.Material : null) : null) ?? this.LeftRestBayMaterial;
			}
			set
			{
				this.GetStairOptions().GetRightRestBayOptions().SetMaterial(value, null, false);
			}
		}

		public Material MidBayMaterial
		{
			get
			{
				return (this.StairOptions != null) ? ((this.StairOptions.MidRestBayOptions != null) ? this.StairOptions.MidRestBayOptions.Material : null) : null;
			}
			set
			{
				this.GetStairOptions().GetMidBayOptions().SetMaterial(value, null, false);
			}
		}

		public LayoutPosition BuiltInRestDeck
		{
			get
			{
				// Unset rest-deck positions read as None, which makes the landing-type fallbacks
				// below choose Compact.
				return ((this.StairOptions != null) ? this.StairOptions.BuiltInRestDeck : null) ?? LayoutPosition.None;
			}
			set
			{
				this.GetStairOptions().BuiltInRestDeck = new LayoutPosition?(value);
			}
		}

		public LayoutPosition InBayRestDeck
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.InBayRestDeck : null) ?? LayoutPosition.None;
			}
			set
			{
				this.GetStairOptions().InBayRestDeck = new LayoutPosition?(value);
			}
		}

		public StairTowerType StairTowerType
		{
			get
			{
				// With no stair options this gives the enum's default value, not a chosen tower
				// type.
				return ((this.StairOptions != null) ? this.StairOptions.StairTowerType : null) ?? default(StairTowerType);
			}
			set
			{
				this.GetStairOptions().StairTowerType = new StairTowerType?(value);
			}
		}

		public StairwayArrangement StairArrangement
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.StairArrangement : null) ?? default(StairwayArrangement);
			}
			set
			{
				this.GetStairOptions().StairArrangement = new StairwayArrangement?(value);
			}
		}

		public StairLandingType LeftLandingType
		{
			get
			{
				StairLandingType result;
				// Fallback order: an explicit left landing type, then a built-in rest deck on the
				// left, then an in-bay rest deck on the left, and Compact otherwise. If
				// BuiltInRestDeck and InBayRestDeck both include Left, BuiltIn wins.
				if (this.StairOptions != null && this.StairOptions.LeftLandingType != null)
				{
					result = this.StairOptions.LeftLandingType.Value;
				}
				else if (this.BuiltInRestDeck.HasFlag(LayoutPosition.Left))
				{
					result = StairLandingType.BuiltIn;
				}
				else if (this.InBayRestDeck.HasFlag(LayoutPosition.Left))
				{
					result = StairLandingType.InBay;
				}
				else
				{
					result = StairLandingType.Compact;
				}
				return result;
			}
			set
			{
				this.GetStairOptions().LeftLandingType = new StairLandingType?(value);
			}
		}

		public StairLandingType RightLandingType
		{
			get
			{
				StairLandingType result;
				if (this.StairOptions != null && this.StairOptions.RightLandingType != null)
				{
					result = this.StairOptions.RightLandingType.Value;
				}
				else if (this.BuiltInRestDeck.HasFlag(LayoutPosition.Right))
				{
					result = StairLandingType.BuiltIn;
				}
				else if (this.InBayRestDeck.HasFlag(LayoutPosition.Right))
				{
					result = StairLandingType.InBay;
				}
				else
				{
					result = StairLandingType.Compact;
				}
				return result;
			}
			set
			{
				this.GetStairOptions().RightLandingType = new StairLandingType?(value);
			}
		}

		public StairHandrailType StairInHandrailType
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.InnerHandrailType : null) ?? StairHandrailType.None;
			}
			set
			{
				this.GetStairOptions().InnerHandrailType = new StairHandrailType?(value);
			}
		}

		public StairHandrailType StairOutHandrailType
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.OuterHandrailType : null) ?? StairHandrailType.None;
			}
			set
			{
				this.GetStairOptions().OuterHandrailType = new StairHandrailType?(value);
			}
		}

		public LayoutSides LandingSides
		{
			get
			{
				LayoutSides result;
				// Without an explicit value, a CompactPlain tower has no landing sides and every
				// other type has landings on both Left and Right.
				if (this.StairOptions != null && this.StairOptions.LandingSides != null)
				{
					result = this.StairOptions.LandingSides.Value;
				}
				else if (this.StairTowerType == StairTowerType.CompactPlain)
				{
					result = LayoutSides.None;
				}
				else
				{
					result = LayoutSides.Left | LayoutSides.Right;
				}
				return result;
			}
			set
			{
				this.GetStairOptions().LandingSides = new LayoutSides?(value);
			}
		}

		public int NumStairGuardrails
		{
			get
			{
				// The default guardrail count depends on CompactStairs, so changing the tower type
				// changes this value unless it was set explicitly.
				return ((this.StairOptions != null) ? this.StairOptions.NumStairGuardrails : null) ?? (this.CompactStairs ? SettingsManager.StairNumGuardrails_Compact : SettingsManager.StairNumGuardrails_FullBay);
			}
			set
			{
				this.GetStairOptions().NumStairGuardrails = new int?(value);
			}
		}

		public int NumLevels
		{
			get
			{
				// Looks in the stair options, then the base structure's level count, then the
				// global setting.
				return ((this.StairOptions != null) ? this.StairOptions.NumLevels : null) ?? (base.NumLevels ?? SettingsManager.StairTowerNumLevels);
			}
			set
			{
				// Writes the same value to the base structure and the stair options so both
				// sources agree for the getter.
				StairOptions stairOptions = this.GetStairOptions();
				int? num = new int?(value);
				base.NumLevels = num;
				stairOptions.NumLevels = num;
			}
		}

		public bool HalfPlankedCompactStairs
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.HalfBayPlanked : null) ?? ((this.StairOptions != null) ? this.StairOptions.HalfBayPlanked : null) ?? (this.StairTowerType == StairTowerType.CompactHalf);
			}
			set
			{
				this.GetStairOptions().HalfBayPlanked = new bool?(value);
			}
		}

		public bool PlankFirstLevel
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.PlankFirstLevel : null) ?? false;
			}
			set
			{
				this.GetStairOptions().PlankFirstLevel = new bool?(value);
			}
		}

		public LayoutPosition SplitGuardrailSides
		{
			get
			{
				// Read from the side options rather than the stair options.
				return ((this.SideOptions != null) ? this.SideOptions.GuardrailSplitSide : null) ?? LayoutPosition.None;
			}
			set
			{
				this.SideOptions.GuardrailSplitSide = new LayoutPosition?(value);
			}
		}

		public FxValue StairBayLength
		{
			get
			{
				// Without an explicit length the stair bay is as long as the structure's runner
				// size, and its width below follows the bearer size.
				return ((this.StairOptions != null) ? this.StairOptions.StairBayLength : null) ?? base.RunnerSize;
			}
			set
			{
				this.GetStairOptions().StairBayLength = new FxValue?(value);
			}
		}

		public FxValue StairBayWidth
		{
			get
			{
				return ((this.StairOptions != null) ? this.StairOptions.StairBayWidth : null) ?? base.BearerSize;
			}
			set
			{
				this.GetStairOptions().StairBayWidth = new FxValue?(value);
			}
		}

		public bool CompactStairs
		{
			get
			{
				// True when the tower type's name contains "Compact", or when the stair width is
				// about half the stair bay width, within a tolerance of 25.
				return this.StairTowerType.ToString().HasString("Compact", true, true) || this.StairOptions.StairWidth.IsEq(this.StairOptions.StairBayWidth.Result(0.0) / 2.0, 25.0);
			}
		}

		public bool StackedStairs
		{
			get
			{
				// True for the Stacked arrangement or any tower type whose name contains
				// "Stacked", such as CompactHalfStacked.
				return this.StairArrangement == StairwayArrangement.Stacked || this.StairTowerType.ToString().HasString("Stacked", true, true);
			}
		}

		public LayoutPosition InBayLandingSides
		{
			get
			{
				LayoutPosition result = LayoutPosition.None;
				// A built-in rest deck on both sides counts as an in-bay landing on both sides.
				// For example, BuiltInRestDeck = Left|Right with InBayRestDeck = None gives
				// Left|Right, while BuiltInRestDeck = Left alone gives None.
				if (this.InBayRestDeck.HasFlag(LayoutPosition.Left) || this.BuiltInRestDeck == (LayoutPosition.Left | LayoutPosition.Right))
				{
					result = result.AddFlag(LayoutPosition.Left);
				}
				if (this.InBayRestDeck.HasFlag(LayoutPosition.Right) || this.BuiltInRestDeck == (LayoutPosition.Left | LayoutPosition.Right))
				{
					result = result.AddFlag(LayoutPosition.Right);
				}
				return result;
			}
		}

		public int NumTowerLegs
		{
			get
			{
				return StairTower.GetStairTowerNumLegs(this.StairTowerType);
			}
		}

		public bool SingleLandingBay
		{
			get
			{
				// 8, 10 and 14 leg towers place one landing bay per side spanning the whole
				// landing; the other counts split each side into two bays.
				return this.NumTowerLegs == 8 || this.NumTowerLegs == 10 || this.NumTowerLegs == 14;
			}
		}

		public StairSupportType StairSupportType
		{
			get
			{
				return this.MaterialSet?.StairSupportType ?? StairSupportType.Standard;
			}
		}

		/// <summary>
		/// The base build must succeed before any stair bays are added. Dispatch is by leg count
		/// first: Compact8 goes to the 8-leg builder, and every other count, Compact8Stacked
		/// included, goes to the full-bay builder.
		/// </summary>
		public override Result CreateScaffold()
		{
			Result result;
			try
			{
				if (base.CreateScaffold().Failed)
				{
					result = Notifications.AddWarning(string.Format(buildError, "building"));
				}
				else if (this.NumTowerLegs == 4)
				{
					result = this.AddCompactStairTower();
				}
				else if (this.StairTowerType == StairTowerType.Compact8)
				{
					result = this.Add8LegCompactStairTower();
				}
				else
				{
					result = this.AddFullBayStairTower();
				}
			}
			catch (Exception ex)
			{
				result = Notifications.AddError(string.Format(buildError, "building"), ex);
			}
			return result;
		}

		public override Result UpdateScaffold()
		{
			Result result;
			try
			{
				// A failed base update becomes a warning, and none of the stair changes below run.
				if (base.UpdateScaffold().Failed)
				{
					result = Notifications.AddWarning(string.Format(buildError, "updating"));
				}
				else
				{
					// Loads the child bays when none are in memory; with still none, the update
					// ends early with success.
					if (!this.ChildBays.Any())
					{
						this.LoadChildBays(null);
						if (!this.ChildBays.Any())
						{
							return Result.Ok("No child bay to update");
						}
					}
					// The top level of each stair bay never carries stairs, since there is no
					// level above for them to reach.
					foreach (Bay stairBay in this.StairBays)
					{
						stairBay.Levels.TopLevel.AddStairs = false;
					}
					// Single-bay compact tower: braces on Left and Right but the base level's left
					// brace is switched off, and stair directions are set again from the stacking
					// rule.
					if (this.CompactStairs && this.NumTowerLegs == 4)
					{
						this.StairBay_B.VerticalBraceSides = LayoutSides.Left | LayoutSides.Right;
						this.StairBay_B.Levels.BaseLevel.SetVerticalBraces(LayoutSides.Left, false);
						foreach (BayLevel level in this.StairBay_B.Levels.Items)
						{
							if (this.StackedStairs)
							{
								level.StairDirection = HeadDirection.OutwardFacing;
							}
							else
							{
								// Stairs alternate direction by level index: index 0 outward, 1
								// inward, 2 outward and so on.
								level.StairDirection = (level.Index.IsEven() ? HeadDirection.OutwardFacing : HeadDirection.InwardFacing);
							}
							// The top level gets no stair guardrails because it has no stairs.
							if (this.StairOutHandrailType != StairHandrailType.None && !level.IsTopLevel())
							{
								level.StairGuardrailSides = LayoutSides.Top | LayoutSides.Bottom;
								level.SideSettings[LayoutSides.Bottom].NumGuardrails = new int?(this.NumStairGuardrails);
								level.SideSettings[LayoutSides.Top].NumGuardrails = new int?(this.NumStairGuardrails);
							}
						}
					}
					else
					{
						// Only levels that carry stairs get stair guardrails. The outer handrail
						// sets the side to Bottom, replacing the earlier value, and the inner
						// handrail then adds Top to it.
						foreach (BayLevel bottomLevel in from x in this.StairBay_B.Levels.Items
														  where x.AddStairs
														  select x)
						{
							if (this.StairOutHandrailType != StairHandrailType.None)
							{
								bottomLevel.StairGuardrailSides = LayoutSides.Bottom;
								bottomLevel.SideSettings[LayoutSides.Bottom].NumGuardrails = new int?(this.NumStairGuardrails);
							}
							if (this.StairInHandrailType != StairHandrailType.None)
							{
								bottomLevel.StairGuardrailSides = bottomLevel.StairGuardrailSides.AddFlag(LayoutSides.Top);
								bottomLevel.SideSettings[LayoutSides.Top].NumGuardrails = new int?(this.NumStairGuardrails);
							}
						}
						if (this.StairBay_T != null)
						{
							// The top stair bay mirrors the bottom one: its outer side is Top and
							// its inner side is Bottom.
							foreach (BayLevel topLevel in from x in this.StairBay_T.Levels.Items
														   where x.AddStairs
														   select x)
							{
								if (this.StairOutHandrailType != StairHandrailType.None)
								{
									topLevel.StairGuardrailSides = LayoutSides.Top;
									topLevel.SideSettings[LayoutSides.Top].NumGuardrails = new int?(this.NumStairGuardrails);
								}
								if (this.StairInHandrailType != StairHandrailType.None)
								{
									topLevel.StairGuardrailSides = topLevel.StairGuardrailSides.AddFlag(LayoutSides.Bottom);
									topLevel.SideSettings[LayoutSides.Bottom].NumGuardrails = new int?(this.NumStairGuardrails);
								}
							}
						}
						// Landing bays are braced only on their outer side, away from the stairs.
						foreach (Bay leftBay in this.LeftLandingBays)
						{
							leftBay.VerticalBraceSides = LayoutSides.Left;
						}
						foreach (Bay rightBay in this.RightLandingBays)
						{
							rightBay.VerticalBraceSides = LayoutSides.Right;
						}
					}
					// With more than two structure guardrails and a single outer handrail, the
					// outer faces of the stair bays take the structure's guardrail count. When
					// there is no separate top stair bay, the bottom bay's Top face gets it
					// instead.
					if (this.NumGuardrails > 2)
					{
						StairHandrailType? outerHandrailType = this.StairOptions.OuterHandrailType;
						if (outerHandrailType.GetValueOrDefault() == StairHandrailType.Single && outerHandrailType != null)
						{
							this.StairBay_B.SideSettings[LayoutSides.Bottom].NumGuardrails = new int?(this.NumGuardrails);
							if (this.StairBay_T != null)
							{
								this.StairBay_T.SideSettings[LayoutSides.Top].NumGuardrails = new int?(this.NumGuardrails);
							}
							else
							{
								this.StairBay_B.SideSettings[LayoutSides.Top].NumGuardrails = new int?(this.NumGuardrails);
							}
						}
					}
					// Rejoining runs after all flags are set, so the saved model reflects the
					// final layout.
					this.RejoinBays();
					result = Result.Ok(null);
				}
			}
			catch (Exception ex)
			{
				result = Notifications.AddError(string.Format(buildError, "updating"), ex);
			}
			return result;
		}

		/// <summary>
		/// Creates the first stair bay at the structure's base point. The default levels are
		/// removed down to one before NumLevels levels are added, and every level except the top is
		/// marked for stairs and left unplanked.
		/// </summary>
		private Bay AddFirstStairBay()
		{
			Bay bay = ModelFactory.CreateBay(this.BasePoint, this.RunnerMaterial, this.BearerMaterial, null);
			bay.BayType = new BayType?(BayType.Standard);
			bay.NodesPerLevel = this.NodesPerLevel;
			this.AddChildBay(bay);
			while (bay.Levels.Count() > 1)
			{
				bay.Levels.RemoveLevel(null, false);
			}
			bay.Levels.AddLevels(this.NumLevels, null, false);
			foreach (BayLevel level in bay.Levels.Items)
			{
				level.AddStairs = !level.IsTopLevel();
				level.IsPlanked = false;
			}
			// Transforms are reset after the levels change, before the bay is returned to the
			// builders.
			bay.ResetTransforms();
			return bay;
		}

		private Result AddCompactStairTower()
		{
			Result result;
			try
			{
				Bay bay = this.AddFirstStairBay();
				// A single compact stair bay faces both Top and Bottom, so StairBay_B and
				// StairBay_T both resolve to it.
				bay.ParentSide = new LayoutSides?(LayoutSides.Top | LayoutSides.Bottom);
				if (this.BuiltInRestDeck == (LayoutPosition.Left | LayoutPosition.Right))
				{
					// With built-in rest decks on both sides, the bay takes every layout side.
					bay.ParentSide = new LayoutSides?(TransformLayout.AllLayoutSides);
				}
				foreach (BayLevel level in bay.Levels.Items)
				{
					if (this.StackedStairs)
					{
						level.StairDirection = HeadDirection.OutwardFacing;
					}
					else
					{
						// Same parity rule as in UpdateScaffold: even indices face outward and odd
						// ones face inward.
						level.StairDirection = ((level.Index % 2 == 0) ? HeadDirection.OutwardFacing : HeadDirection.InwardFacing);
					}
					if (this.StairOutHandrailType != StairHandrailType.None && !level.IsTopLevel())
					{
						level.StairGuardrailSides = LayoutSides.Top | LayoutSides.Bottom;
						level.SideSettings[LayoutSides.Bottom].NumGuardrails = new int?(this.NumStairGuardrails);
						level.SideSettings[LayoutSides.Top].NumGuardrails = new int?(this.NumStairGuardrails);
					}
				}
				result = Result.Ok(null);
			}
			catch (Exception ex)
			{
				result = Notifications.AddError(string.Format(buildError, "building compact"), ex);
			}
			return result;
		}

		/// <summary>
		/// Builds the compact single stair bay first, then adds one landing bay to its left and a
		/// copy to its right.
		/// </summary>
		private Result Add8LegCompactStairTower()
		{
			Result result;
			try
			{
				if (this.AddCompactStairTower().Failed)
				{
					result = Result.Fail(string.Format(buildError, "building compact"));
				}
				else
				{
					Bay bay = this.StairBay_B;
					// The left landing starts one rest-bay length to the left of the base point,
					// so its right edge meets the stair bay.
					Vector3 vector = this.BasePoint.PolarOffset(-this.LeftRestBayMaterial.Length.Result(0.0), 0.0);
					Material ledgerMaterial = bay.GetLedgerMaterial(LayoutSides.Left);
					// When neither the stair bay's left ledger nor the rest-bay material is a
					// ledger, the rest-bay material is swapped for the first ledger of about the
					// same length (tolerance 25). If none matches, the material stays as it was.
					if (ledgerMaterial.MaterialGroup != MaterialGroup.Ledger && this.LeftRestBayMaterial.MaterialGroup != MaterialGroup.Ledger)
					{
						this.LeftRestBayMaterial = (from x in this.MaterialLookup.Ledgers
													where x.LengthEquals(this.LeftRestBayMaterial.Length.Result(0.0), 25.0)
													select x).FirstOrDefault<Material>() ?? this.LeftRestBayMaterial;
					}
					Bay landingBay = ModelFactory.CreateBay(vector, this.LeftRestBayMaterial, ledgerMaterial, null);
					landingBay.BayType = new BayType?(BayType.Single);
					this.AddChildBay(landingBay);
					// As with the first stair bay, the copied landing is cut to one level before
					// NumLevels are added.
					while (landingBay.Levels.Count() > 1)
					{
						landingBay.Levels.RemoveLevel(null, false);
					}
					landingBay.Levels.AddLevels(this.NumLevels, null, false);
					landingBay.ParentSide = new LayoutSides?(LayoutSides.Left);
					// Stacked stairs land on every level of the left landing except the top.
					// Otherwise the left landing is planked on even indices and the right one on
					// odd indices, matching the alternating stair directions.
					if (this.StackedStairs)
					{
						landingBay.SetGuardrails(LayoutSides.Top, false, true);
						landingBay.Levels.ForEach(delegate (BayLevel x)
						{
							x.IsPlanked = true;
						});
						landingBay.Levels.TopLevel.IsPlanked = false;
					}
					else
					{
						landingBay.Levels.ForEach(delegate (BayLevel x)
						{
							x.IsPlanked = x.Index.IsEven();
						});
					}
					// Planks run vertically unless the system is Command and the rest-bay material
					// is a ledger.
					if (this.SystemType != SystemTypes.Command || this.LeftRestBayMaterial.MaterialGroup != MaterialGroup.Ledger)
					{
						landingBay.PlankDirection = AlignDirection.Vertical;
					}
					// The right landing starts at the stair bay's bottom side length along angle 0
					// from the base point, which is the stair bay's right edge.
					vector = this.BasePoint.PolarOffset(bay.GetSideLength(LayoutSides.Bottom), 0.0);
					landingBay = ModelFactory.DuplicateBay<Bay>(landingBay, new Vector3?(vector));
					this.AddChildBay(landingBay);
					landingBay.BayType = new BayType?(BayType.Single);
					landingBay.ParentSide = new LayoutSides?(LayoutSides.Right);
					if (this.StackedStairs)
					{
						landingBay.SetGuardrails(LayoutSides.Top, false, true);
						landingBay.Levels.ForEach(delegate (BayLevel x)
						{
							x.IsPlanked = true;
						});
						// In the stacked case the right landing is planked on every level except
						// the base, the reverse of the left one, which skips the top.
						landingBay.Levels.BaseLevel.IsPlanked = false;
					}
					else
					{
						landingBay.Levels.ForEach(delegate (BayLevel x)
						{
							x.IsPlanked = !x.Index.IsEven();
						});
					}
					result = Result.Ok(null);
				}
			}
			catch (Exception ex)
			{
				result = Notifications.AddError(string.Format(buildError, "building compact"), ex);
			}
			return result;
		}

		/// <summary>
		/// Builds one stair bay, or two for non-stacked stairs with the second placed on the first
		/// bay's Top side. Compact landings are then added to the left and, copied, to the right,
		/// and a mid bay may be inserted between the stair bays.
		/// </summary>
		private Result AddFullBayStairTower()
		{
			Result result;
			try
			{
				Bay bay = this.AddFirstStairBay();
				bay.ParentSide = new LayoutSides?(LayoutSides.Bottom);
				if (!this.StackedStairs)
				{
					// Non-stacked stairs alternate between the two bays: the bottom bay carries
					// stairs on even indices and the duplicate carries them on odd ones.
					bay.Levels.ForEach(delegate (BayLevel x)
					{
						x.AddStairs = x.Index.IsEven();
					});
				}
				bay.Levels.TopLevel.AddStairs = false;
				bay.Levels.ForEach(delegate (BayLevel x)
				{
					x.StairDirection = HeadDirection.OutwardFacing;
				});
				bay.PlankDirection = AlignDirection.Horizontal;
				bay.GuardrailSides = LayoutSides.None;
				if (this.StairOptions.OuterHandrailType == StairHandrailType.Single)
				{
					bay.SetGuardrails(LayoutSides.Bottom, true, true);
				}
				// Elements are rebuilt after the level, direction and guardrail settings change,
				// before the bay is duplicated.
				bay.ResetElements(false);
				if (!this.StackedStairs)
				{
					// The duplicate starts from the bottom bay's settings, so each per-level and
					// guardrail value that should differ is set again below.
					bay = ModelFactory.DuplicateBay<Bay>(bay, new Vector3?(ModelFactory.GetNextBayBasePoint(bay, LayoutSides.Top, null)));
					this.AddChildBay(bay);
					bay.BayType = new BayType?(BayType.Standard);
					bay.ParentSide = new LayoutSides?(LayoutSides.Top);
					bay.Levels.ForEach(delegate (BayLevel x)
					{
						x.AddStairs = !x.Index.IsEven();
					});
					bay.Levels.TopLevel.AddStairs = false;
					bay.Levels.ForEach(delegate (BayLevel x)
					{
						x.StairDirection = HeadDirection.InwardFacing;
					});
					bay.GuardrailSides = LayoutSides.None;
					if (this.StairOptions.OuterHandrailType == StairHandrailType.Single)
					{
						bay.SetGuardrails(LayoutSides.Top, true, true);
					}
				}
				else
				{
					// With stacked stairs the one bay faces both sides, as in the compact layout.
					bay.ParentSide = new LayoutSides?(LayoutSides.Top | LayoutSides.Bottom);
				}
				if (this.LeftLandingType == StairLandingType.Compact || this.RightLandingType == StairLandingType.Compact)
				{
					// The landing spans the summed left-side lengths of the stair bays. For two
					// bays of 1.0 each the total is 2.0: a single landing bay spans 2.0, while
					// split landings get 1.0 each.
					double totalLandingLength = this.StairBays.Sum((Bay x) => x.GetSideLength(LayoutSides.Left));
					double landingLength = this.SingleLandingBay ? totalLandingLength : (totalLandingLength / 2.0);
					// A mid bay gap exists only above 12 legs; it starts from the configured mid
					// rest-bay size.
					double midBaySize = (double)((this.NumTowerLegs > 12) ? this.StairOptions.MidRestBaySize.Result(0.0) : 0);
					Material material = this.MidBayMaterial;
					if (this.NumTowerLegs > 12)
					{
						// With no mid bay material chosen, the size is derived from the plank
						// lengths for this bay's plank type, sorted shortest first.
						if (material == null)
						{
							List<Material> list = (from x in this.MaterialLookup.Planks[bay.PlankType]
												   orderby x.Length
												   select x).ToList<Material>();
							if (!list.IsNullOrEmpty<Material>())
							{
								if (this.NumTowerLegs == 16)
								{
									// For 16 legs the shortest plank sets the mid bay size, and a
									// ledger or tube of that length becomes the material.
									midBaySize = list.Min((Material x) => x.Length.Result(0.0));
									material = this.MaterialLookup.FindLedgerOrTube(midBaySize, IntervalD.ExactFit, IntervalD._6in);
								}
								else if (this.NumTowerLegs == 14)
								{
									// For 14 legs the shortest plank longer than the landing plus
									// the minimum guardrail gap is chosen, and the mid bay takes
									// the excess. For a landing of 2.0, a gap of 0.1 and planks of
									// 1.5, 2.5 and 3.0, only 2.5 and 3.0 remain, giving a mid bay
									// of 0.5.
									list = list.Where((Material x) => x.Length > totalLandingLength + (double)AppSettings.Default.MinGuardrailGap).ToList<Material>();
									if (!list.IsNullOrEmpty<Material>())
									{
										midBaySize = list.Min((Material x) => x.Length.Result(0.0)) - totalLandingLength;
									}
									else
									{
										// With no plank long enough, the gap falls back to the
										// minimum guardrail gap.
										midBaySize = (double)AppSettings.Default.MinGuardrailGap;
									}
								}
							}
						}
						// A material's own length takes priority over any size worked out above.
						double? materialLength = (material != null) ? material.Length.Result() : (double?)null;
						midBaySize = materialLength ?? midBaySize;
						// A single landing bay spans the mid bay too; split landings keep their
						// half length and the mid bay sits between them.
						totalLandingLength += midBaySize;
						if (this.SingleLandingBay)
						{
							landingLength = totalLandingLength;
						}
					}
					double restBayLength = this.LeftRestBayMaterial.Length.Result(0.0);
					// The top stair bay is moved along the Y axis by the mid bay size to open the
					// gap; a near-zero size (below 0.0001) skips the move.
					if (!midBaySize.Eq(0.0, 0.0001))
					{
						this.StairBay_T.Translate(0.0, midBaySize, 0.0);
					}
					Vector3 vector = this.BasePoint.PolarOffset(-restBayLength, 0.0);
					// One ledger or tube of the landing length is used for every landing bay;
					// without one, the build stops with a warning after the stair bays have
					// already been added.
					Material landingMaterial = this.MaterialLookup.FindLedgerOrTube(landingLength, IntervalD.ExactFit, IntervalD._6in);
					if (landingMaterial == null)
					{
						return Notifications.AddWarning("Unable to find ledger materials for landing bay");
					}
					if (this.LeftLandingType == StairLandingType.Compact)
					{
						Bay landingBay = ModelFactory.CreateBay(vector, this.LeftRestBayMaterial, landingMaterial, null);
						landingBay.BayType = new BayType?(BayType.Single);
						this.AddChildBay(landingBay);
						while (landingBay.Levels.Count() > 1)
						{
							landingBay.Levels.RemoveLevel(null, false);
						}
						landingBay.Levels.AddLevels(this.NumLevels, null, false);
						landingBay.ParentSide = new LayoutSides?(LayoutSides.Left);
						// Only split landings get corners, which the LandingBay_* lookups and the
						// right-side copies below rely on.
						if (!this.SingleLandingBay)
						{
							landingBay.ParentCorner = new LayoutCorners?(LayoutCorners.BottomLeft);
						}
						if (this.StackedStairs)
						{
							landingBay.SetGuardrails(LayoutSides.Top, false, false);
							landingBay.Levels.ForEach(delegate (BayLevel x)
							{
								x.IsPlanked = true;
							});
							landingBay.Levels.TopLevel.IsPlanked = false;
						}
						else
						{
							landingBay.Levels.ForEach(delegate (BayLevel x)
							{
								x.IsPlanked = x.Index.IsEven();
							});
						}
						// The left landing has guardrails on every side except Right, which faces
						// the stairs, and a brace only on its outer Left side.
						landingBay.GuardrailSides = TransformLayout.AllLayoutSides.RemoveSides(LayoutSides.Right);
						landingBay.VerticalBraceSides = LayoutSides.Left;
						if (!this.SingleLandingBay)
						{
							// The second left landing is offset at angle π/2, perpendicular to the
							// earlier offsets, by the landing length plus the mid bay, so it sits
							// beyond the gap.
							landingBay = ModelFactory.DuplicateBay<Bay>(landingBay, new Vector3?(vector.PolarOffset(landingLength + midBaySize, 1.5707963267948966)));
							this.AddChildBay(landingBay);
							landingBay.BayType = new BayType?(BayType.Single);
							landingBay.ParentCorner = new LayoutCorners?(LayoutCorners.TopLeft);
							// For 16 legs with a mid bay material, a mid bay is copied from the
							// top-left landing, placed one landing length from the start, and its
							// left ledger is swapped for the mid bay material.
							if (this.NumTowerLegs == 16 && material != null)
							{
								vector = vector.PolarOffset(landingLength, 1.5707963267948966);
								Bay midBay = ModelFactory.DuplicateBay<Bay>(landingBay, new Vector3?(vector));
								this.AddChildBay(midBay);
								midBay.BayType = new BayType?(BayType.Single);
								midBay.ParentSide = new LayoutSides?(LayoutSides.Left);
								midBay.ChangeLedger(LayoutSides.Left, (MaterialLengthPair)(material, new double?(midBaySize)), null);
								midBay.MoveTo(vector);
							}
						}
					}
					if (this.RightLandingType == StairLandingType.Compact)
					{
						// The left-side list is copied first because AddChildBay changes ChildBays
						// during the loop. Each copy is moved right by the rest-bay length plus
						// the stair bay length, which undoes the left offset and crosses the stair
						// bay.
						foreach (Bay leftBay in this.LeftLandingBays.ToList<Bay>())
						{
							vector = leftBay.BasePoint.PolarOffset(restBayLength + this.StairBayLength.Result(0.0), 0.0);
							Bay rightBay = ModelFactory.DuplicateBay<Bay>(leftBay, new Vector3?(vector));
							this.AddChildBay(rightBay);
							rightBay.BayType = new BayType?(BayType.Single);
							// Side and corner are mirrored, with guardrails kept off the Left side
							// that faces the stairs.
							rightBay.ParentSide = leftBay.ParentSide.OppositeSide();
							rightBay.GuardrailSides = TransformLayout.AllLayoutSides.RemoveSides(LayoutSides.Left);
							rightBay.VerticalBraceSides = LayoutSides.Right;
							if (leftBay.ParentCorner == LayoutCorners.BottomLeft)
							{
								rightBay.ParentCorner = new LayoutCorners?(LayoutCorners.BottomRight);
							}
							else if (leftBay.ParentCorner == LayoutCorners.TopLeft)
							{
								rightBay.ParentCorner = new LayoutCorners?(LayoutCorners.TopRight);
							}
							if (this.StackedStairs)
							{
								rightBay.SetGuardrails(LayoutSides.Top, false, false);
								rightBay.Levels.ForEach(delegate (BayLevel x)
								{
									x.IsPlanked = true;
								});
								rightBay.Levels.BaseLevel.IsPlanked = false;
							}
							else
							{
								rightBay.Levels.ForEach(delegate (BayLevel x)
								{
									x.IsPlanked = !x.Index.IsEven();
								});
							}
						}
					}
					Bay bottomLeftBay = this.LandingBay_BL;
					// Landing planks turn vertical when the bottom-left landing's bottom ledger is
					// a transom, or when the tower's bearer material is not a transom. Without a
					// bottom-left landing only the second test applies.
					bool ledgerIsTransom = bottomLeftBay != null && bottomLeftBay.GetLedgerMaterial(LayoutSides.Bottom).MaterialGroup == MaterialGroup.Transom;
					if (ledgerIsTransom || this.BearerMaterial.MaterialGroup != MaterialGroup.Transom)
					{
						this.LandingBays.ToList<Bay>().ForEach(delegate (Bay x)
						{
							x.PlankDirection = AlignDirection.Vertical;
						});
					}
					// Fencing handrails switch every child bay, stair bays included, to perimeter
					// guardrails.
					if (this.StairOutHandrailType == StairHandrailType.Fencing)
					{
						foreach (Bay childBay in this.ChildBays.Items)
						{
							childBay.GuardrailType = GuardrailType.Perimeter;
						}
					}
				}
				result = Result.Ok(null);
			}
			catch (Exception ex)
			{
				result = Notifications.AddError(string.Format(buildError, "building full-bay"), ex);
			}
			return result;
		}

		/// <summary>
		/// Each child gets its own copy of the tower's stair options and the tower's
		/// nodes-per-level value after the base adds it.
		/// </summary>
		protected override void AddChildBay(Bay bay)
		{
			base.AddChildBay(bay);
			bay.StairOptions = StairOptions.CreateFrom(this.StairOptions);
			bay.NodesPerLevel = this.NodesPerLevel;
		}

		public void AddLevel()
		{
			// Adds one level to every child bay and keeps the stair and planking patterns in step;
			// with no child bays nothing changes, not even NumLevels.
			if (this.ChildBays.Any())
			{
				foreach (Bay bay in this.ChildBays.Items)
				{
					bay.Levels.TopLevel.ResetSideFeature(SideFeature.Guardrail);
					bay.Levels.TopLevel.ResetSideFeature(SideFeature.ToeBoard);
					if (bay.IsStairBay)
					{
						// The old top level gets stairs for stacked or compact stairs. In a
						// full-bay tower it gets stairs only if the level below has none, keeping
						// the even/odd split between the two stair bays.
						bay.Levels.TopLevel.AddStairs = (this.StackedStairs || this.CompactStairs || !bay.Levels.GetBelowTopLevel().AddStairs);
						HeadDirection stairDirection = bay.Levels.TopLevel.StairDirection;
						BayLevel bayLevel = bay.Levels.AddLevel(null, false, null);
						bayLevel.AddStairs = false;
						// Compact stairs that are not stacked reverse direction on the new top
						// level. If the old top had guardrails on exactly one side other than Top
						// and Bottom, that guardrail moves to the opposite side.
						if (this.CompactStairs && !this.StackedStairs)
						{
							bayLevel.StairDirection = stairDirection.OppositeDirection();
							LayoutSides layoutSides = bay.Levels.TopLevel.GuardrailSides.RemoveSides(LayoutSides.Top | LayoutSides.Bottom);
							if (layoutSides.ToList().Count == 1)
							{
								bay.Levels.TopLevel.SetGuardrails(layoutSides, false);
								bay.Levels.TopLevel.SetGuardrails(layoutSides.OppositeSide(), true);
							}
						}
					}
					else
					{
						bay.Levels.AddLevel(null, false, null);
						BayLevel belowTopLevel = bay.Levels.GetBelowTopLevel();
						// Stacked landings copy the planking of the level below and then plank
						// that level. Otherwise planking alternates: a planked old top gives an
						// unplanked new top.
						bay.Levels.TopLevel.IsPlanked = (this.StackedStairs ? belowTopLevel.IsPlanked : (!belowTopLevel.IsPlanked));
						if (this.StackedStairs)
						{
							belowTopLevel.IsPlanked = true;
						}
					}
				}
				// The count is raised after the bays change, and through the NumLevels setter it
				// reaches both the base structure and the stair options.
				this.NumLevels++;
				this.RejoinBays();
			}
		}

		private void RejoinBays()
		{
			// On 10-leg towers the landing bays drop the ledger on the side that faces the stairs,
			// Right for left landings and Left for right ones.
			if (this.NumTowerLegs == 10)
			{
				this.LeftLandingBays.ToList<Bay>().ForEach(delegate (Bay x)
				{
					x.LedgerSides = TransformLayout.AllLayoutSides.RemoveSides(LayoutSides.Right);
				});
				this.RightLandingBays.ToList<Bay>().ForEach(delegate (Bay x)
				{
					x.LedgerSides = TransformLayout.AllLayoutSides.RemoveSides(LayoutSides.Left);
				});
			}
			else if (this.StairTowerType == StairTowerType.Compact8)
			{
				LayoutPosition? inBayRestDeck = this.StairOptions.InBayRestDeck;
				// Compact8 with the in-bay rest deck explicitly set to None gets a split guardrail
				// on the top landing face that faces the stairs. An even level count picks the
				// left landing's Right face and an odd count the right landing's Left face; for 4
				// levels the left landing is used.
				if (inBayRestDeck.GetValueOrDefault() == LayoutPosition.None && inBayRestDeck != null && !this.LandingBays.IsNullOrEmpty<Bay>())
				{
					Bay first = (this.NumLevels.IsEven() ? this.LeftLandingBays.GetFirst<Bay>() : this.RightLandingBays.GetFirst<Bay>());
					BayFace orCreateFace = first.Levels.TopLevel.SideSettings.GetOrCreateFace(this.NumLevels.IsEven() ? LayoutSides.Right : LayoutSides.Left);
					orCreateFace.GuardrailSplitOptions = new HorizontalOptions
					{
						SplitSide = new LayoutPosition?(LayoutPosition.Left),
						BaySize = new FxValue?(FxValue.CreateDistance(first.GetSideLength(LayoutSides.Right) / 2.0))
					};
					orCreateFace.HasGuardrail = new bool?(true);
				}
			}
			// Saves before and after rejoining, with the rejoin run twice in between.
			this.Save();
			ModelSearch.RejoinBays(this.ChildBays.Items, true, false);
			ModelSearch.RejoinBays(this.ChildBays.Items, true, false);
			this.Save();
		}

		public void RemoveTopLevel()
		{
			// Runs only when every child bay has more than two levels, so each bay keeps at least
			// two.
			if (this.ChildBays.Any() && this.ChildBays.Items.Min((Bay x) => x.Levels.Count()) > 2)
			{
				foreach (Bay bay in this.ChildBays.Items)
				{
					// The removed top's planking is read first so stacked landings keep their
					// planked top.
					bool isPlanked = bay.Levels.TopLevel.IsPlanked;
					bay.Levels.RemoveLevel(null, false);
					if (this.StackedStairs)
					{
						bay.Levels.TopLevel.IsPlanked = isPlanked;
					}
					if (bay.IsStairBay)
					{
						// The new top level of a stair bay loses its stairs because there is no
						// level above it.
						bay.Levels.TopLevel.AddStairs = false;
					}
				}
				this.NumLevels--;
				this.RejoinBays();
			}
		}

		/// <summary>
		/// Maps a tower type to its leg count; types not listed get 4, the compact count.
		/// </summary>
		public static int GetStairTowerNumLegs(StairTowerType stairTowerType)
		{
			switch (stairTowerType)
			{
				case StairTowerType.CompactPlain:
				case StairTowerType.CompactHalf:
				case StairTowerType.CompactHalfStacked:
					return 4;
				case StairTowerType.FullBay:
					return 6;
				case StairTowerType.Compact8:
				case StairTowerType.Compact8Stacked:
					return 8;
				case StairTowerType.Compact10:
					return 10;
				case StairTowerType.Compact12:
					return 12;
				case StairTowerType.Compact14:
					return 14;
				case StairTowerType.Compact16:
					return 16;
				default:
					return 4;
			}
		}
	}
}
