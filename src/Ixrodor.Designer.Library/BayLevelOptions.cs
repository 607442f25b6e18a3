/*
 * Holds the settings for one level of a bay and wraps a BayLevelOptionsData entity, keeping scalar
 * values and nested option objects in the base class's store through GetValue, SetValue and
 * SetChildValue. MapFromEntity fills that store from an entity, and MapToEntity writes it back,
 * recursing into each nested options object through CreateFrom and MapAndGetEntity. InheritFrom
 * fills unset values from another level. The Get... helpers create nested options on demand, so
 * pass-through setters such as GuardrailType can write into objects that did not exist yet.
 * GetHeight turns the stored Height, or the node count times a spacing, into a height.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
namespace Ixrodor.Designer.Library
{
    public class BayLevelOptions : OptionsEntityModelBase<BayLevelOptionsData>
    {
        public BayLevelOptions()
        {
        }
        protected BayLevelOptions(BayLevelOptionsData entity) : base(entity)
        {
        }
        protected BayLevelOptions(BayLevelOptions other) : base(other)
        {
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the base setup is done before the two
        /// values are stored.
        /// </summary>
        public BayLevelOptions(int numNodes, bool isPlanked) : this()
        {
            NumNodes = numNodes;
            Planked = isPlanked;
        }

        /// <summary>
        /// Returns null for a null entity, so MapFromEntity stores null for any nested options the
        /// entity lacks.
        /// </summary>
        public static BayLevelOptions CreateFrom(BayLevelOptionsData entity)
        {
            if (entity is object)
            {
                return new BayLevelOptions(entity);
            }

            return null;
        }
        public static BayLevelOptions CreateFrom(BayLevelOptions other)
        {
            if (other is object)
            {
                return new BayLevelOptions(other);
            }

            return null;
        }
        public int? NumNodes
        {
            get => GetValue<int?>(true);
            set => SetValue(value);
        }
        public bool? Planked
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }
        public bool? PlanBrace
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }
        public bool? AddStair
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }
        public bool? BottomNetting
        {
            get => GetValue<bool?>(true);
            set => SetValue(value);
        }
        public FxValue? Height
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }
        public FxValue? Elevation
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }
        public DeckingOptions DeckingOptions
        {
            get => GetValue<DeckingOptions>(true);
            set => SetChildValue(value);
        }
        public DeckAccessOptions DeckAccessOptions
        {
            get => GetValue<DeckAccessOptions>(true);
            set => SetChildValue(value);
        }
        public StairOptions StairOptions
        {
            get => GetValue<StairOptions>(true);
            set => SetChildValue(value);
        }
        public PlanBraceOptions PlanBraceOptions
        {
            get => GetValue<PlanBraceOptions>(true);
            set => SetChildValue(value);
        }
        public SideOptions SideOptions
        {
            get => GetValue<SideOptions>(true);
            set => SetChildValue(value);
        }
        public SideFeatureSettings SideFeatureSettings
        {
            get => GetValue<SideFeatureSettings>(true);
            set => SetChildValue(value);
        }
        /// <summary>
        /// Plain auto-property outside the value store, so neither MapToEntity nor InheritFrom
        /// carries it.
        /// </summary>
        public int Index { get; set; }
        public string DisplayElevation => Elevation.DisplayFormula();
        public GuardrailType? GuardrailType
        {
            // Yields null if SideOptions or its FallProtectionOptions is unset.
            get => SideOptions?.FallProtectionOptions?.GuardrailType;
            // GetFallProtectionOptions goes through GetSideOptions, which creates SideOptions when
            // it is missing, so this write does not stop at a null link the way the getter does.
            set => GetFallProtectionOptions().GuardrailType = value;
        }
        public HorizontalTypes? GuardrailMaterial
        {
            get => SideOptions?.FallProtectionOptions?.GuardrailMaterial;
            set => GetFallProtectionOptions().GuardrailMaterial = value;
        }
        public int? NumGuardrails
        {
            get => SideOptions?.FallProtectionOptions?.NumGuardrails;
            set => GetFallProtectionOptions().NumGuardrails = value;
        }
        public string GuardrailsConfig
        {
            get => SideOptions?.GuardrailsConfig;
            // GetSideOptions creates SideOptions when it is missing, so this write always has a
            // target.
            set => GetSideOptions().GuardrailsConfig = value;
        }
        public override void MapFromEntity(BayLevelOptionsData entity)
        {
            NumNodes = entity.numNodes;
            Planked = entity.planked;
            PlanBrace = entity.planBrace;
            AddStair = entity.addStair;
            BottomNetting = entity.bottomNetting;
            Height = entity.height;
            Elevation = entity.elevation;
            SideOptions = SideOptions.CreateFrom(entity.sideOptions);
            DeckAccessOptions = DeckAccessOptions.CreateFrom(entity.deckAccessOptions);
            PlanBraceOptions = PlanBraceOptions.CreateFrom(entity.planBraceOptions);
            StairOptions = StairOptions.CreateFrom(entity.stairOptions);
            DeckingOptions = DeckingOptions.CreateFrom(entity.deckingOptions);
            SideFeatureSettings = SideFeatureSettings.CreateFrom( entity.featureSides);
            // The base mapping runs after the fields here are set.
            base.MapFromEntity(entity);
        }
        public override void MapToEntity()
        {
            // The base mapping runs before the fields here are copied into Entity. Each nested
            // options object writes its own entity through MapAndGetEntity, and an unset one
            // writes null.
            base.MapToEntity();
            Entity.numNodes = GetProperty(() => NumNodes);
            Entity.planked = GetProperty(() => Planked);
            Entity.height = GetProperty(() => Height);
            Entity.elevation = GetProperty(() => Elevation);
            Entity.bottomNetting = GetProperty(() => BottomNetting);
            Entity.planBrace = GetProperty(() => PlanBrace);
            Entity.addStair = GetProperty(() => AddStair);
            Entity.sideOptions = GetProperty(() => SideOptions)?.MapAndGetEntity();
            Entity.deckAccessOptions = GetProperty(() => DeckAccessOptions)?.MapAndGetEntity();
            Entity.planBraceOptions = GetProperty(() => PlanBraceOptions)?.MapAndGetEntity();
            Entity.deckingOptions = GetProperty( () => DeckingOptions)?.MapAndGetEntity();
            Entity.stairOptions = GetProperty(() => StairOptions)?.MapAndGetEntity();
            Entity.featureSides = GetProperty(() => SideFeatureSettings)?.MapAndGetEntity();
        }

        /// <summary>
        /// Scalars keep their own value and take the other level's only where theirs is null:
        /// NumNodes null and other.NumNodes 5 gives 5, but NumNodes 3 stays 3. A nested options
        /// object is created here only when the other level has that object, and then it inherits
        /// field by field. SideFeatureSettings is not part of this merge.
        /// </summary>
        public void InheritFrom(BayLevelOptions other)
        {
            if (other == null) return;
            NumNodes = NumNodes ?? other.NumNodes;
            Planked = Planked ?? other.Planked;
            PlanBrace = PlanBrace ?? other.PlanBrace;
            AddStair = AddStair ?? other.AddStair;
            BottomNetting = BottomNetting ?? other.BottomNetting;
            Height = Height ?? other.Height;
            Elevation = Elevation ?? other.Elevation;
            if (other.SideOptions != null)
            {
                GetSideOptions().InheritFrom(other.SideOptions);
            }

            if (other.DeckAccessOptions != null)
            {
                GetDeckAccessOptions().InheritFrom(other.DeckAccessOptions);
            }

            if (other.PlanBraceOptions != null)
            {
                GetPlanBraceOptions().InheritFrom(other.PlanBraceOptions);
            }

            if (other.StairOptions != null)
            {
                GetStairOptions().InheritFrom(other.StairOptions);
            }

            if (other.DeckingOptions != null)
            {
                GetDeckingOptions().InheritFrom(other.DeckingOptions);
            }
        }
        
        /// <summary>
        /// Each helper returns the existing child or stores a new empty one and returns it, so
        /// callers never get null back.
        /// </summary>
        public SideOptions GetSideOptions()
        {
            return GetProperty(() => SideOptions) ?? (SideOptions = new SideOptions());
        }
        public FallProtectionOptions GetFallProtectionOptions()
        {
            return GetSideOptions().GetFallProtectionOptions();
        }
        public DeckAccessOptions GetDeckAccessOptions()
        {
            return DeckAccessOptions ?? (DeckAccessOptions = new DeckAccessOptions());
        }
        public PlanBraceOptions GetPlanBraceOptions()
        {
            return PlanBraceOptions ?? (PlanBraceOptions = new PlanBraceOptions());
        }
        public StairOptions GetStairOptions()
        {
            return StairOptions ?? (StairOptions = new StairOptions());
        }
        public DeckingOptions GetDeckingOptions()
        {
            return DeckingOptions ?? (DeckingOptions = new DeckingOptions());
        }
        /// <summary>
        /// With no usable spacing and a Height set, Height wins. Otherwise the result is NumNodes,
        /// with null counted as zero, times the spacing, or times the default FxValue when no
        /// spacing is given. For example, 4 nodes at a spacing of 0.5 give 2.
        /// </summary>
        public FxValue GetHeight(FxValue? nodeSpacing = null)
        {
            if (nodeSpacing.IsNullOrEmpty() && Height.HasValue)
            {
                return Height.Value;
            }
            
            return (double)(NumNodes ?? 0) * nodeSpacing.GetValueOrDefault();
        }
        public override string ToString()
        {
            // Null values print as empty text, so NumNodes 3 with Planked unset gives
            // "LayoutLevel: 3 E|" followed by the elevation formula, then "P|" with nothing after
            // it.
            return $"LayoutLevel: {NumNodes} E|{Elevation.DisplayFormula()} P|{Planked}";
        }

        /// <summary>
        /// Links only the decking, deck access and stair options that already exist to the bay's
        /// matching options. parentBay is read only when such a child exists, so a null bay throws
        /// only in that case.
        /// </summary>
        public void SetParentBayOptions(Bay parentBay)
        {
            GetProperty(() => DeckingOptions)?.SetParentOptions(parentBay.DeckingOptions);
            GetProperty(() => DeckAccessOptions)?.SetParentOptions(parentBay.DeckAccessOptions);
            GetProperty(() => StairOptions)?.SetParentOptions(parentBay.StairOptions);
        }
    }
}
