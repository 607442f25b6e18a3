/*
 * Represents one side of a bay by wrapping a BaySideData entity and resolving each side setting in
 * order: its own SideOptions first, then the parent bay or the parent BaySideSettings, then a
 * fixed default. Getters read through null-coalescing chains and never create local options. Most
 * setters write through GetSideOptions, which creates the local SideOptions on first write.
 * Feature flags such as ledger, guardrail and toe board go through GetSideFeatureValue, which
 * falls back to GetParentSideFeatureValue. That fallback only works after SetParent has linked the
 * face to its side settings and bay. MapFromEntity and MapToEntity copy SideOptions between this
 * object and its entity.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;

namespace Ixrodor.Designer.Library
{
	public class BayFace : BayElement<BaySideData>
	{
		public string SideLabel => ParentSide.ToString();
		public string SideLabelAll => "All";

		public BayFace() => Entity = new BaySideData();

		protected internal BayFace(BaySideData entity)
			: base(entity)
		{
		}

		protected BayFace(BayFace other)
			: base(other)
		{
		}

		/// <summary>
		/// The defaults are assigned inside SuppressEvents, so giving the new face empty
		/// SideOptions and the SideFace element type raises no change notifications during
		/// construction.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			using (SuppressEvents())
			{
				SideOptions = new SideOptions();
				ElementType = RelatedItemType.SideFace;
			}
		}

		/// <summary>
		/// A null entity returns null instead of throwing, so callers must check the result.
		/// </summary>
		public static BayFace CreateFrom(BaySideData entity)
		{
			if (!ReferenceEquals(entity, null))
				return new BayFace(entity);

			return null;
		}

		public static BayFace CreateFrom(BayFace other)
		{
			if (!ReferenceEquals(other, null))
				return new BayFace(other);

			return null;
		}

		/// <summary>
		/// This is the BaySideSettings corresponding to this instance's ParentSide
		/// </summary>
		public BaySideSettings ParentSideSettings { get; set; }

		public SideOptions SideOptions
		{
			get => GetValue<SideOptions>();
			set => SetChildValue(value);
		}

		/// <summary>
		/// The index is stored as the Z component of Transform.Order. The setter starts from
		/// Vector3Ext.EmptyValue when Order is unset and replaces only Z, keeping any X and Y
		/// already there.
		/// </summary>
		public int Index
		{
			get => (int)Transform?.ZOrder;
			set => Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetZ(value);
		}

		public virtual HorizontalOptions LedgerOptions
		{
			get => SideOptions?.LedgerOptions ?? ParentBay?.SideOptions?.LedgerOptions;
			set => GetSideOptions().LedgerOptions = value;
		}
		/// <summary>
		/// After storing the new type in the local ledger options, ResetMaterial is called on the
		/// resolved ledger options, so a material chosen for the old type does not stay.
		/// </summary>
		public virtual HorizontalTypes? LedgerType
		{
			get => LedgerOptions?.MaterialType ?? ParentBay?.LedgerType;
			set
			{
				GetSideOptions().GetLedgerOptions().MaterialType = value;
				LedgerOptions.ResetMaterial();
			}
		}
		public virtual int BaseNodeOffset
		{
			// Falls back to the parent bay's LevelBaseNodeOffset, then to 0, when this side has no
			// local node offset.
			get => SideOptions.BaseNodeOffset ?? ParentBay?.LevelBaseNodeOffset ?? 0;
			set
			{
				SideOptions.BaseNodeOffset = value;
				RaisePropertiesChanged(nameof(BaseNodeOffset));
			}
		}

		public virtual FxValue BaseOffset
		{
			// An explicit local BaseOffset wins. Without a local node offset, the parent bay's
			// side BaseOffset is used, or zero distance. With a local node offset, the offset is
			// derived from it: for example, BaseNodeOffset 3 with NodeSpacing 0.5 m gives 1.5 m.
			get => SideOptions.BaseOffset ?? (SideOptions.BaseNodeOffset == null ? (ParentBay?.SideOptions?.BaseOffset ?? FxValue.ZeroDistance) : BaseNodeOffset * NodeSpacing);
			set
			{
				SideOptions.BaseOffset = value;
				RaisePropertiesChanged(nameof(BaseOffset));
			}
		}

		public virtual int GuardrailNodeOffset
		{
			// Reads the local guardrail options first, then the parent bay's side guardrail
			// options, then 0. The setter creates the fall-protection and guardrail options as
			// needed.
			get => SideOptions.GuardrailOptions?.BaseNodeOffset ?? ParentBay?.SideOptions?.GuardrailOptions?.BaseNodeOffset ?? 0;
			set
			{
				SideOptions.GetFallProtectionOptions().GetGuardrailOptions().BaseNodeOffset = value;
				RaisePropertiesChanged(nameof(GuardrailNodeOffset));
			}
		}

		public virtual int LedgerNodeOffset
		{
			// Uses the same local-then-parent-bay-then-0 order, but over the ledger options.
			get => SideOptions.LedgerOptions?.BaseNodeOffset ?? ParentBay?.SideOptions?.LedgerOptions?.BaseNodeOffset ?? 0;
			set
			{
				SideOptions.GetLedgerOptions().BaseNodeOffset = value;
				RaisePropertiesChanged(nameof(LedgerNodeOffset));
			}
		}

		public virtual int VerticalBraceNodeOffset
		{
			// Uses the same local-then-parent-bay-then-0 order, but over the bracing options.
			get => SideOptions.BracingOptions?.BaseNodeOffset ?? ParentBay?.SideOptions?.BracingOptions?.BaseNodeOffset ?? 0;
			set
			{
				SideOptions.GetBracingOptions().BaseNodeOffset = value;
				RaisePropertiesChanged(nameof(VerticalBraceNodeOffset));
			}
		}

		public LayoutPosition? LedgerSplitSide
		{
			get => LedgerSplitOptions?.SplitSide;
			set => GetSideOptions().GetLedgerSplitOptions().SplitSide = value;
		}
		public LayoutPosition? GuardrailSplitSide
		{
			// When the guardrail has no split options or split side of its own, the ledger split
			// side is used.
			get => GuardrailSplitOptions?.SplitSide ?? LedgerSplitSide;
			set => GetSideOptions().GetGuardrailSplitOptions().SplitSide = value;
		}

		public virtual HorizontalOptions GuardrailOptions
		{
			get => SideOptions?.GuardrailOptions ?? ParentBay?.SideOptions?.GuardrailOptions;
			set => GetSideOptions().GuardrailOptions = value;
		}
		public virtual int? NumGuardrails
		{
			get => SideOptions?.NumGuardrails ?? ParentBay?.NumGuardrails;
			set => GetSideOptions().NumGuardrails = value;
		}

		public virtual string SkipGuardrails
		{
			get => SideOptions?.SkipGuardrails;
			set => GetSideOptions().SkipGuardrails = value;
		}
		public virtual string GuardrailsConfig
		{
			get => SideOptions?.GuardrailsConfig ?? ParentBay?.GuardrailsConfig;
			set => GetSideOptions().GuardrailsConfig = value;
		}

		/// <summary>
		/// True only for the Flexible and FlexibleIncrement guardrail types. The GuardrailType
		/// setter raises a change for this property so bound views refresh.
		/// </summary>
		public bool EnableGuardrailConfig => GuardrailType == Ixrodor.Exchange.Core.GuardrailType.Flexible || GuardrailType == Ixrodor.Exchange.Core.GuardrailType.FlexibleIncrement;
		public virtual GuardrailType? GuardrailType
		{
			get => SideOptions?.GuardrailType ?? ParentBay?.GuardrailType;
			set
			{
				GetSideOptions().GetFallProtectionOptions().GuardrailType = value;
				RaisePropertiesChanged(nameof(EnableGuardrailConfig));
			}
		}
		public virtual ToeBoardType? ToeBoardType
		{
			get => SideOptions?.ToeBoardType ?? ParentBay?.ToeBoardType;
			set => GetSideOptions().GetFallProtectionOptions().ToeBoardType = value;
		}

		public virtual HorizontalTypes? GuardrailMaterial
		{
			// An explicit guardrail material wins. Otherwise, when the ledger type is Undefined or
			// PrefabPost, the guardrail mirrors that ledger type; in every other case it takes the
			// parent bay's guardrail material.
			get => GuardrailOptions?.MaterialType
				?? (LedgerType == HorizontalTypes.Undefined || LedgerType == HorizontalTypes.PrefabPost ? LedgerType : ParentBay?.GuardrailMaterial);
			set
			{
				GetSideOptions().GetFallProtectionOptions().GetGuardrailOptions().MaterialType = value;
				GuardrailOptions.ResetMaterial();
			}
		}

		public virtual HorizontalOptions LedgerSplitOptions
		{
			get => LedgerOptions?.SplitOptions;
			set => GetSideOptions().GetLedgerOptions().SplitOptions = value;
		}
		public virtual HorizontalOptions GuardrailSplitOptions
		{
			get => GuardrailOptions?.SplitOptions ?? LedgerSplitOptions;
			set => GetSideOptions().GetGuardrailMaterialOptions().SplitOptions = value;
		}

		public virtual FallProtectionOptions FallProtectionOptions
		{
			get => SideOptions?.FallProtectionOptions ?? ParentBay?.FallProtectionOptions;
			set => GetSideOptions().FallProtectionOptions = value;
		}

		public virtual BraceType? BraceType
		{
			get => SideOptions?.BracingOptions?.BraceType ?? ParentBay?.VerticalBraceType;
			set => GetSideOptions().GetBracingOptions().BraceType = value;
		}
		public virtual HeadDirection? BraceDirection
		{
			get => SideOptions?.BracingOptions?.VerticalBraceDirection ?? ParentBay?.VerticalBraceDirection;
			set => GetSideOptions().GetBracingOptions().VerticalBraceDirection = value;
		}
		/// <summary>
		/// Shares storage with VerticalBraceNodeOffset, but has no parent-bay fallback and raises
		/// no change notification.
		/// </summary>
		public virtual int BraceStartNodeOffset
		{
			get => SideOptions?.BracingOptions?.BaseNodeOffset ?? 0;
			set => GetSideOptions().GetBracingOptions().BaseNodeOffset = value;
		}
		public virtual int? NumBraceNodes
		{
			// Falls back to the bay's bracing NumNodesHigh and then to the bay's NodesPerLevel.
			get => SideOptions?.BracingOptions?.NumNodesHigh ?? ParentBay?.BracingOptions?.NumNodesHigh ?? ParentBay?.NodesPerLevel;
			set => GetSideOptions().GetBracingOptions().NumNodesHigh = value;
		}

		public TieOptions TieOptions
		{
			get => SideOptions?.TieOptions;
			set => GetSideOptions().TieOptions = value;
		}

		/// <summary>
		/// A local value, including an explicit false, always wins. Only a null local value defers
		/// to the parent side settings.
		/// </summary>
		protected bool? GetSideFeatureValue(SideFeature feature)
		{
			var result = SideOptions?.GetFeatureLocalValue(feature);
			if (result == null)
				result = GetParentSideFeatureValue(feature);
			return result;
		}

		/// <summary>
		/// Fall protection is allowed only when both the loading-side and the working-side values
		/// pass IsNullOrDefault.
		/// </summary>
		protected virtual bool CanUseFallProtection()
			=> GetSideFeatureValue(SideFeature.LoadingSide).IsNullOrDefault()
			&& GetSideFeatureValue(SideFeature.WorkingSide).IsNullOrDefault();

		protected virtual bool CanUseToeBoard()
			=> CanUseFallProtection() && (!SettingsManager.NoToeBoardsWithNetting || GetSideFeatureValue(SideFeature.Netting).IsNullOrDefault());

		[Category("Side Features")]
		public virtual bool? HasLedger
		{
			// With no local or parent value, a ledger is present by default.
			get => GetSideFeatureValue(SideFeature.Ledger) ?? true;
			set => GetSideOptions().HasLedger = value;
		}

		[Category("Side Features")]
		public virtual bool? HasGuardrail
		{
			// With no resolved value, the guardrail follows CanUseFallProtection.
			get => GetSideFeatureValue(SideFeature.Guardrail) ?? CanUseFallProtection();
			set => GetSideOptions().HasGuardrail = value;
		}

		[Category("Side Features")]
		public virtual bool? HasToeBoard
		{
			// With no resolved value, toe boards stay null when they are independent and otherwise
			// follow HasGuardrail.
			get => GetSideFeatureValue(SideFeature.ToeBoard) ?? (IndependentToeBoards() ? null : HasGuardrail);
			set => GetSideOptions().HasToeBoard = value;
		}

		/// <summary>
		/// The parent bay decides when present. Otherwise the global setting applies.
		/// </summary>
		public virtual bool IndependentToeBoards() => ParentBay?.IndependentToeBoards() ?? SettingsManager.IndependentToeBoards;

		[Category("Side Features")]
		public virtual bool? HasVerticalBrace
		{
			// Here `?? default` resolves to false, so an unset brace reads as false, not null; the
			// same holds for the other flags below that use it.
			get => GetSideFeatureValue(SideFeature.VerticalBrace) ?? default;
			set => GetSideOptions().HasVerticalBrace = value;
		}

		[Category("Side Features")]
		public virtual bool? HasNetting
		{
			get => GetSideFeatureValue(SideFeature.Netting) ?? default;
			set => GetSideOptions().HasNetting = value;
		}

		[Category("Side Features")]
		public virtual bool? HasTieSupport
		{
			// This flag has no fallback and can read as null. The setter writes
			// SideOptions.HasTies.
			get => GetSideFeatureValue(SideFeature.TieSupport);
			set => GetSideOptions().HasTies = value;
		}

		[Category("Side Features")]
		public virtual bool? HasStairGuardrail
		{
			get => GetSideFeatureValue(SideFeature.StairGuardrail) ?? default;
			set => GetSideOptions().HasStairGuardrail = value;
		}

		[Category("Side Features")]
		public virtual bool? HasSideBracket
		{
			get => GetSideFeatureValue(SideFeature.SideBracket) ?? default;
			set => GetSideOptions().HasSideBracket = value;
		}

		[Category("Side Features")]
		public virtual bool? IsBuildingSide
		{
			get => GetSideFeatureValue(SideFeature.WorkingSide) ?? default;
			set => GetSideOptions().IsWorkingSide = value;
		}

		[Category("Side Features")]
		public virtual bool? IsLoadingSide
		{
			get => GetSideFeatureValue(SideFeature.LoadingSide) ?? default;
			set => GetSideOptions().IsLoadingSide = value;
		}

		public override void MapFromEntity(BaySideData entity)
		{
			// Side options are rebuilt from the entity before the base mapping runs.
			SideOptions = SideOptions.CreateFrom(entity.sideOptions);
			base.MapFromEntity(entity);
		}

		public override void MapToEntity()
		{
			base.MapToEntity();
			// When there are no local side options, the entity's existing sideOptions are left
			// untouched.
			if (GetProperty(() => SideOptions) != null)
				Entity.sideOptions = GetProperty(() => SideOptions).MapAndGetEntity();
		}

		public Material GetLedgerMaterial() => LedgerOptions?.Material;
		public void SetLedgerMaterial(MaterialLengthPair material, bool changeType = true) => GetSideOptions().GetLedgerOptions().SetMaterial(material, changeType);
		public void SetLedgerMaterial(Material material, FxValue? newSize = null, bool changeType = true) => GetSideOptions().GetLedgerOptions().SetMaterial(material, newSize, changeType);

		public Material GetGuardrailMaterial() => GuardrailOptions?.Material;
		public void SetGuardrailMaterial(Material material, bool changeType = true, FxValue? newSize = null) => GetSideOptions().GetGuardrailMaterialOptions().SetMaterial(material, newSize, changeType);

		public bool HasSideBracketLedger() => MaterialHelper.IsSideBracket(GetLedgerMaterial());

		public virtual void SetParent(BaySideSettings sideSettings)
		{
			// Passing null clears ParentSideSettings but leaves ParentBay and ParentId unchanged.
			ParentSideSettings = sideSettings;
			var bay = sideSettings?.ParentBay;
			if (bay != null)
			{
				ParentBay = bay;
				ParentId = bay.Id;
			}
		}

		protected virtual bool? GetParentSideFeatureValue(SideFeature feature)
		{
			// Returning null lets each property's own default apply when the face has no parent
			// settings or side.
			if (ParentSideSettings == null || ParentSide == null)
				return null;

			// A guardrail or toe board is forced off when the rules for fall protection or toe
			// boards forbid it, even if the feature side settings would enable it.
			if (feature == SideFeature.Guardrail && !CanUseFallProtection())
				return false;
			if (feature == SideFeature.ToeBoard && !CanUseToeBoard())
				return false;

			var result = ParentSideSettings.FeatureSideSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide);
			if (result == null)
			{
				// This check uses the global IndependentToeBoards setting, not the bay's own.
				// While toe boards are not independent, they follow the resolved guardrail value.
				if (feature == SideFeature.ToeBoard && !SettingsManager.IndependentToeBoards)
				{
					result = GetSideFeatureValue(SideFeature.Guardrail);
				}
				else if (ParentBay is BracketBay bracketBay && (feature == SideFeature.WorkingSide || feature == SideFeature.LoadingSide))
				{
					// A bracket bay has no working or loading side values of its own for this
					// side, so they are read from the feature settings of the bay it belongs to.
					result = bracketBay.ParentBay?.SideFeatureSettings?.GetFeatureSides(feature)?.GetSideValue(ParentSide);
				}
				else if (feature == SideFeature.SideBracket && ParentBay != null)
				{
					// A side bracket is on when this side's flag appears among the parent bay's
					// active bracket sides.
					result = ParentBay.GetActiveBracketSides().HasFlag(ParentSide);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the fully resolved value, including defaults, by reading the matching property.
		/// GetFeatureLocalValue returns only the local stored value. Unknown features give null.
		/// </summary>
		protected internal bool? GetFeatureValue(SideFeature feature)
		{
			bool? result;
			switch (feature)
			{
				case SideFeature.Ledger:
					result = HasLedger;
					break;
				case SideFeature.Guardrail:
					result = HasGuardrail;
					break;
				case SideFeature.ToeBoard:
					result = HasToeBoard;
					break;
				case SideFeature.VerticalBrace:
					result = HasVerticalBrace;
					break;
				case SideFeature.SideBracket:
					result = HasSideBracket;
					break;
				case SideFeature.TieSupport:
					result = HasTieSupport;
					break;
				case SideFeature.Netting:
					result = HasNetting;
					break;
				case SideFeature.WorkingSide:
					result = IsBuildingSide;
					break;
				case SideFeature.LoadingSide:
					result = IsLoadingSide;
					break;
				case SideFeature.StairGuardrail:
					result = HasStairGuardrail;
					break;
				default:
					result = null;
					break;
			}

			return result;
		}

		public bool? GetFeatureLocalValue(SideFeature feature) => SideOptions?.GetFeatureLocalValue(feature);

		/// <summary>
		/// Writes through the matching property setter, so local options are created as needed.
		/// Unknown features are ignored.
		/// </summary>
		public void SetFeatureValue(SideFeature feature, bool? value)
		{
			switch (feature)
			{
				case SideFeature.Ledger:
					HasLedger = value;
					break;
				case SideFeature.Guardrail:
					HasGuardrail = value;
					break;
				case SideFeature.ToeBoard:
					HasToeBoard = value;
					break;
				case SideFeature.VerticalBrace:
					HasVerticalBrace = value;
					break;
				case SideFeature.SideBracket:
					HasSideBracket = value;
					break;
				case SideFeature.TieSupport:
					HasTieSupport = value;
					break;
				case SideFeature.Netting:
					HasNetting = value;
					break;
				case SideFeature.StairGuardrail:
					HasStairGuardrail = value;
					break;
				case SideFeature.WorkingSide:
					IsBuildingSide = value;
					break;
				case SideFeature.LoadingSide:
					IsLoadingSide = value;
					break;
			}
		}

		/// <summary>
		/// Returns the existing options without creating any. Otherwise it assigns fresh options
		/// through the SideOptions setter so they are stored as a child value.
		/// </summary>
		public SideOptions GetSideOptions() => GetPropertyValue(() => SideOptions) ?? (SideOptions = new SideOptions());

		public override string ToString() => $"BayFace {ParentSide}: {GetLedgerMaterial()?.DisplayLongText}";

		/// <summary>Gets the two corner verticals (at either end of this bay side) of this bay face.</summary>
		public (BayVertical lowVertical, BayVertical upper)? GetVerticals()
		{
			// Returns null when the face has no bay or its side is None. Otherwise the bay's
			// verticals pick the pair at the two ends of this side.
			if (ParentBay == null || ParentSide == LayoutSides.None)
				return null;

			var verticals = ParentBay.Verticals;
			return verticals.GetSideVerticals(ParentSide.Value);
		}

		public virtual Plane? Get3DPlane()
		{
			var p = GetVerticals();
			if (p == null)
				return null;

			// The third point lies one unit above the first vertical's base. The plane therefore
			// passes through both base points and stands vertical along this side.
			var result = Plane.CreateFromVertices(p.Value.lowVertical.BasePoint, p.Value.upper.BasePoint, p.Value.lowVertical.BasePoint.OffsetZ(1));
			return result;
		}
	}
}
