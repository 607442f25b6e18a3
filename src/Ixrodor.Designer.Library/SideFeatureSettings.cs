/*
 * Keeps one FeatureSides value for each of ten side features: ledgers, guardrails, toe boards,
 * netting, vertical braces, brackets, working sides, loading sides, stair handrails and ties. It
 * builds on the options base class, and each value is stored through GetValue and SetValue.
 * MapFromEntity and MapToEntity copy all ten values to and from SideFeatureSettingsData.
 * GetFeatureSides and SetFeatureSides let callers reach a property by a SideFeature value instead
 * of by its name. Adding a feature means adding its property, both mapping lines and a case in
 * both switches.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// 
    /// </summary>
    public class SideFeatureSettings : OptionsEntityModelBase<SideFeatureSettingsData>
    {
		/// <summary>
		/// 
		/// </summary>
		public SideFeatureSettings() :
			base()
		{
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        protected SideFeatureSettings(SideFeatureSettingsData entity) :
            base(entity)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="other"></param>
        protected SideFeatureSettings(SideFeatureSettings other) : base(other)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        protected override void Initialize()
        {
            // Only defers to the base class; none of this class's settings are set up here.
            base.Initialize();
        }

        /// <summary>
        /// Return "settings" from the SideFeatureSettingsData entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static new SideFeatureSettings CreateFrom (SideFeatureSettingsData entity) {
			// A null entity gives null instead of a settings object, so callers must check the
			// result.
			if (entity != null)
				return new SideFeatureSettings(entity);

			return null;
		}

        /// <summary>
        /// Return "settings" copied from another SideFeatureSettings
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public static new SideFeatureSettings CreateFrom(SideFeatureSettings other)
        {
            // A null source gives null. Otherwise the protected copy constructor builds the copy
            // through the base copy constructor.
            if (other != null)
                return new SideFeatureSettings(other);

            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        public new SideFeatureSettings ParentOptions { get => base.ParentOptions as SideFeatureSettings; set => base.ParentOptions = value; }


		/// <summary>
		/// 
		/// </summary>
		public FeatureSides LedgerSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }


        /// <summary>
        /// 
        /// </summary>
        public FeatureSides GuardrailSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }


        /// <summary>
        /// 
        /// </summary>
        public FeatureSides ToeBoardSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }



		/// <summary>
		/// 
		/// </summary>
		public FeatureSides NettingSides {
			get => this.GetValue<FeatureSides>(true);
			set => SetValue(value);
		}


        /// <summary>
        /// 
        /// </summary>
        public FeatureSides VerticalBraceSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }



        /// <summary>
        /// 
        /// </summary>
        public FeatureSides BracketSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }


        /// <summary>
        /// 
        /// </summary>
        public FeatureSides WorkingSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }


        /// <summary>
        /// 
        /// </summary>
        public FeatureSides LoadingSides {
			get => this.GetValue<FeatureSides>(true);
            set => SetValue(value);
        }


		/// <summary>
		/// 
		/// </summary>
		public FeatureSides StairHandrailSides {
			get => this.GetValue<FeatureSides>(true);
			set => SetValue(value);
		}


		/// <summary>
		/// 
		/// </summary>
		public FeatureSides TieSides {
			get => this.GetValue<FeatureSides>(true);
			set => SetValue(value);
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="entity"></param>
		public override void MapFromEntity(SideFeatureSettingsData entity)
		{
            // Each property pairs with the entity field of the matching name. The assignment order
            // differs from MapToEntity, and the base mapping runs after all ten are assigned.
            LedgerSides = entity.ledgerSides;
			GuardrailSides = entity.guardrailSides;
			ToeBoardSides = entity.toeBoardSides;
			NettingSides = entity.nettingSides;
			VerticalBraceSides = entity.verticalBraceSides;
			// StairHandrailSides is the property that SideFeature.StairGuardrail selects in both
			// switches below.
			StairHandrailSides = entity.stairHandrailSides;
			LoadingSides = entity.loadingSides;
			WorkingSides = entity.workingSides;
			BracketSides = entity.bracketSides;
			TieSides = entity.tieSides;

			base.MapFromEntity(entity);
		}

		/// <summary>
		/// 
		/// </summary>
		public override void MapToEntity()
		{
			// The base fields are written first, and then each of the ten properties is read back
			// into its entity field.
			base.MapToEntity();
						
			Entity.ledgerSides = GetProperty<FeatureSides>(() => LedgerSides);
			Entity.guardrailSides = GetProperty<FeatureSides>(() => GuardrailSides);
			Entity.toeBoardSides = GetProperty<FeatureSides>(() => ToeBoardSides);
			Entity.bracketSides = GetProperty<FeatureSides>(() => BracketSides);
			Entity.workingSides = GetProperty<FeatureSides>(() => WorkingSides);
			Entity.loadingSides = GetProperty<FeatureSides>(() => LoadingSides);
			Entity.nettingSides = GetProperty<FeatureSides>(() => NettingSides);
			Entity.stairHandrailSides = GetProperty<FeatureSides>(() => StairHandrailSides);
			Entity.verticalBraceSides = GetProperty<FeatureSides>(() => VerticalBraceSides);
			Entity.tieSides = GetProperty<FeatureSides>(() => TieSides);
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="feature"></param>
		/// <returns></returns>
		internal protected FeatureSides GetFeatureSides (SideFeature feature) {

            // Maps a SideFeature value to its property even where the names differ. For example,
            // SideFeature.SideBracket returns BracketSides, and SideFeature.TieSupport returns
            // TieSides.
            switch (feature)
            {
                case SideFeature.Ledger:
					return LedgerSides;

                case SideFeature.Guardrail:
					return GuardrailSides;
						
                case SideFeature.ToeBoard:
					return ToeBoardSides;
                   
                case SideFeature.VerticalBrace:
					return VerticalBraceSides;
                    
                case SideFeature.SideBracket:
					return BracketSides;
                    
                case SideFeature.TieSupport:
					return TieSides;
                    
                case SideFeature.Netting:
					return NettingSides;

                case SideFeature.WorkingSide:
					return WorkingSides;
                    
                case SideFeature.LoadingSide:
					return LoadingSides;

				// The enum name and the property name differ here: StairGuardrail reads
				// StairHandrailSides.
				case SideFeature.StairGuardrail:
					return StairHandrailSides;

				// Any SideFeature value not listed above gives null instead of throwing, so
				// callers must handle a null result.
				default:
					return null;
            }
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="feature"></param>
		/// <param name="value"></param>
		internal protected void SetFeatureSides (SideFeature feature, FeatureSides value) {

			// Mirrors GetFeatureSides: each feature value writes the same property that
			// GetFeatureSides reads for it. SetFeatureSides(SideFeature.TieSupport, v) therefore
			// sets TieSides.
			switch (feature)
			{
				case SideFeature.Ledger:
					LedgerSides = value;
					break;

				case SideFeature.Guardrail:
					GuardrailSides = value;
					break;

				case SideFeature.ToeBoard:
					ToeBoardSides = value;

					break;
				case SideFeature.VerticalBrace:
					VerticalBraceSides = value;
					break;

				case SideFeature.SideBracket:
					BracketSides = value;
					break;

				case SideFeature.TieSupport:
					TieSides = value;
					break;

				case SideFeature.Netting:
					NettingSides = value;
					break;

				// StairGuardrail writes StairHandrailSides, the same property GetFeatureSides
				// returns for it.
				case SideFeature.StairGuardrail:
					StairHandrailSides = value;

					break;
				case SideFeature.WorkingSide:
					WorkingSides = value;

					break;
				case SideFeature.LoadingSide:
					LoadingSides = value;

					break;
				// An unlisted feature is ignored silently: no property changes and no error is
				// raised.
				default:
					break;
			}
			
    	}
	}
}
