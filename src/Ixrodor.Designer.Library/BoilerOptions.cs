/*
 * Holds a boiler's shape and option settings as nullable properties and copies them to and from a
 * BoilerOptionsData entity. Initialize runs before any values are loaded and creates the validator
 * and an empty pendants list, then forwards that list's change notifications. MapFromEntity copies
 * each entity field into its matching property, rebuilds the pendants list from the entity, and
 * then lets the base class finish. MapToEntity works the other way: it runs the base step first,
 * then writes every property and the pendant entities back onto Entity. The two mapping methods
 * must list the same fields, or a value will be lost on a save and reload.
 */
using System.ComponentModel;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
	public class BoilerOptions : OptionsEntityModelBase<BoilerOptionsData>
	{
		public BoilerOptions() : base()
		{
		}

		protected BoilerOptions(BoilerOptionsData entity) : base(entity)
		{
		}

		protected BoilerOptions(BoilerOptions other) : base(other)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			// The validator and the pendants list are assigned while events are suppressed, and
			// suppression ends when the using block is disposed, so only this setup is silent.
			using ( SuppressEvents() )
			{
				Validator = new BoilerOptionsValidator();
				Pendants = new EntityModelList<PendantsOptions, BoilerPendantsOptionsData>();

				// Every property change reported by the pendants list is raised again on this
				// object under the same property name, so listeners on the boiler options also see
				// changes to pendants.
				Pendants.PropertyChanged += ( s, e ) => RaisePropertiesChanged( e.PropertyName );
			}
		}

		public static BoilerOptions CreateFrom( BoilerOptionsData entity )
		{
			// A null entity gives null instead of an exception, so callers can pass optional data
			// straight through.
			return entity == null ? null : new BoilerOptions( entity );
		}

		public static BoilerOptions CreateFrom( BoilerOptions other )
		{
			return other == null ? null : new BoilerOptions( other );
		}

		/// <summary>
		/// This hides the base property with a BoilerOptions type. The getter uses an "as" cast, so
		/// it returns null when the base parent is some other options type.
		/// </summary>
		public new BoilerOptions ParentOptions
		{
			get { return base.ParentOptions as BoilerOptions; }
			set { base.ParentOptions = value; }
		}

		public EntityModelList<PendantsOptions, BoilerPendantsOptionsData> Pendants
		{
			get => GetValue<EntityModelList<PendantsOptions, BoilerPendantsOptionsData>>();
			// The pendants list is stored through SetChildValue, while every scalar property uses
			// SetValue.
			set => SetChildValue( value );
		}

		public FxValue? Length
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? Width
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? Height
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? SlopeAngle
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? FlatSlopeAngle
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? BaseElevation
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? TopLength
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? CornerChamfer
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? ThroatOpening
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? ThroatHeaderSpacing
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? ThroatHeaderSize
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? BaseBeamSize
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? NoseStartHeight
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? NoseTipHeight
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? NoseDepth
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? NoseTopAngle
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? AboveNoseDepth
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? DanceFloorHeight
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? PendantsStartOffset
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public FxValue? PendantsHeight
		{
			get => GetValue<FxValue?>();
			set => SetValue( value );
		}

		public bool? AddThroatHeaders
		{
			get => GetValue<bool?>();
			set => SetValue( value );
		}

		public bool? SkipFoundingSystem
		{
			get => GetValue<bool?>();
			set => SetValue( value );
		}

		public bool? AddBullNose
		{
			get => GetValue<bool?>();
			set => SetValue( value );
		}

		public bool? FlatBottom
		{
			get => GetValue<bool?>();
			set => SetValue( value );
		}

		public HideFlags? PendantsVisibility
		{
			get => GetValue<HideFlags?>();
			set => SetValue( value );
		}

		public override void MapFromEntity( BoilerOptionsData entity )
		{
			// Each property set here goes through SetValue, the same path a normal assignment
			// uses.
			Length = entity.length;
			Width = entity.width;
			Height = entity.height;
			BaseElevation = entity.baseElevation;
			TopLength = entity.topLength;
			SlopeAngle = entity.slopeAngle;
			FlatSlopeAngle = entity.flatSlopeAngle;
			NoseStartHeight = entity.noseStartHeight;
			AddBullNose = entity.addBullNose;
			SkipFoundingSystem = entity.skipFoundingSystem;
			DanceFloorHeight = entity.danceFloorHeight;
			NoseDepth = entity.noseDepth;
			NoseTipHeight = entity.noseTipHeight;
			NoseTopAngle = entity.noseTopAngle;
			AboveNoseDepth = entity.aboveNoseDepth;

			CornerChamfer = entity.cornerChamfer;
			ThroatOpening = entity.throatOpening;
			ThroatHeaderSpacing = entity.throatHeaderSpacing;
			ThroatHeaderSize = entity.throatHeaderSize;
			BaseBeamSize = entity.baseBeamSize;

			AddThroatHeaders = entity.addThroatHeaders;
			PendantsVisibility = entity.pendantsVisibility;
			// The property and field names differ here: PendantsStartOffset maps to
			// pendantsOffset, and on the next line PendantsHeight maps to pendantHeight.
			// MapToEntity uses the same pairs.
			PendantsStartOffset = entity.pendantsOffset;
			PendantsHeight = entity.pendantHeight;
			FlatBottom = entity.flatBottom;

			// The list is replaced only when the entity has pendants. If they are null or empty,
			// the current list stays as it is, either the one from Initialize or earlier contents.
			// For example, an entity with three pendants produces a new list of three
			// PendantsOptions in the entity's order.
			if ( !entity.pendants.IsNullOrEmpty() )
			{
				Pendants = new EntityModelList<PendantsOptions, BoilerPendantsOptionsData>();

				foreach ( BoilerPendantsOptionsData pendantEntity in entity.pendants )
				{
					Pendants.AddItem( new PendantsOptions( pendantEntity ) );
				}
			}

			// The base mapping runs after this class's own fields have been set.
			base.MapFromEntity( entity );
		}

		public override void MapToEntity()
		{
			// Unlike MapFromEntity, the base mapping runs first here, before this class writes its
			// own fields.
			base.MapToEntity();

			// Each field is read through GetProperty with a lambda naming the property, not
			// through the property getter itself.
			Entity.length = GetProperty<FxValue?>( () => Length );
			Entity.width = GetProperty<FxValue?>( () => Width );
			Entity.height = GetProperty<FxValue?>( () => Height );
			Entity.baseElevation = GetProperty<FxValue?>( () => BaseElevation );
			Entity.topLength = GetProperty<FxValue?>( () => TopLength );
			Entity.slopeAngle = GetProperty<FxValue?>( () => SlopeAngle );
			Entity.flatSlopeAngle = GetProperty<FxValue?>( () => FlatSlopeAngle );
			Entity.noseStartHeight = GetProperty<FxValue?>( () => NoseStartHeight );
			Entity.addBullNose = GetProperty<bool?>( () => AddBullNose );
			Entity.skipFoundingSystem = GetProperty<bool?>( () => SkipFoundingSystem );
			Entity.danceFloorHeight = GetProperty<FxValue?>( () => DanceFloorHeight );
			Entity.noseDepth = GetProperty<FxValue?>( () => NoseDepth );
			Entity.noseTipHeight = GetProperty<FxValue?>( () => NoseTipHeight );
			Entity.noseTopAngle = GetProperty<FxValue?>( () => NoseTopAngle );
			Entity.aboveNoseDepth = GetProperty<FxValue?>( () => AboveNoseDepth );

			Entity.cornerChamfer = GetProperty<FxValue?>( () => CornerChamfer );
			Entity.throatOpening = GetProperty<FxValue?>( () => ThroatOpening );
			Entity.throatHeaderSpacing = GetProperty<FxValue?>( () => ThroatHeaderSpacing );
			Entity.throatHeaderSize = GetProperty<FxValue?>( () => ThroatHeaderSize );
			Entity.baseBeamSize = GetProperty<FxValue?>( () => BaseBeamSize );

			Entity.addThroatHeaders = GetProperty<bool?>( () => AddThroatHeaders );
			Entity.pendantsVisibility = GetProperty<HideFlags?>( () => PendantsVisibility );
			Entity.pendantsOffset = GetProperty<FxValue?>( () => PendantsStartOffset );
			Entity.pendantHeight = GetProperty<FxValue?>( () => PendantsHeight );
			Entity.flatBottom = GetProperty<bool?>( () => FlatBottom );

			// The entity's pendants are replaced on every call with a new list built from
			// GetEntityModels(true), so pendants removed from the model also disappear from the
			// entity.
			Entity.pendants = Pendants.GetEntityModels( true ).ToList();
		}

		/// <summary>
		/// This nested validator is the one assigned in Initialize. Its constructor adds no rules
		/// of its own.
		/// </summary>
		public class BoilerOptionsValidator : AbstractValidator<BoilerOptions>
		{
			public BoilerOptionsValidator() : base()
			{
			}
		}
	}
}
