using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
    #region BoilerPendantsOptions
    /// <summary>
    /// Pendant layout options for a boiler. Dimensions are FxValue formulas that map to and from
    /// BoilerPendantsOptionsData.
    /// </summary>
    public class PendantsOptions : OptionsEntityModelBase<BoilerPendantsOptionsData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PendantsOptions"/> class.
        /// </summary>
        public PendantsOptions()
        {
            Entity = new BoilerPendantsOptionsData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PendantsOptions"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public PendantsOptions(BoilerPendantsOptionsData entity) 
            : base(entity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PendantsOptions"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public PendantsOptions(PendantsOptions other)
            : base(other)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Events are suppressed so that assigning the validator during initialisation raises
            // no change notification.
            using (SuppressEvents())
            {
                Validator = new BoilerPendantsValidator();
            }
        }

        /// <summary>
        /// Gets or sets the parent options.
        /// </summary>
        /// <value>The parent options.</value>
        public PendantsOptions ParentOptions
        {
            // Yields null when the base parent is not a PendantsOptions.
            get => base.ParentOptions as PendantsOptions;
            set => base.ParentOptions = value;
        }

        public FxValue? Distance
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

		public FxValue? Width
		{
			get => GetValue<FxValue?>(true);
			set => SetValue(value);
		}

		public FxValue? Height
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

		public FxValue? Depth
		{
			get => GetValue<FxValue?>(true);
			set => SetValue(value);
		}

		public FxValue? Spacing
		{
			get => GetValue<FxValue?>(true);
			set => SetValue(value);
		}

        public FxValue? SideOffset
        {
            get => GetValue<FxValue?>(true);
            set => SetValue(value);
        }

		/// <summary>
		/// Assigning the string to Distance converts it to an FxValue. The formula-text name is
		/// notified separately so bindings to it refresh too. The other _fx properties work the
		/// same way.
		/// </summary>
		public string Distance_fx
		{
			get => Distance?.Formula();
			set
			{
				Distance = value;
				RaisePropertiesChanged(nameof(Distance_fx));
			}
		}

		public string Width_fx
		{
			get => Width?.Formula();
			set
			{
				Width = value;
				RaisePropertiesChanged(nameof(Width_fx));
			}
		}

		public string Height_fx
		{
			get => Height?.Formula();
			set
			{
				Height = value;
				RaisePropertiesChanged(nameof(Height_fx));
			}
		}

		public string Depth_fx
		{
			get => Depth?.Formula();
			set
			{
				Depth = value;
				RaisePropertiesChanged(nameof(Depth_fx));
			}
		}

		public string Spacing_fx
		{
			get => Spacing?.Formula();
			set
			{
				Spacing = value;
				RaisePropertiesChanged(nameof(Spacing_fx));
			}
		}

        /// <summary>
        /// Maps the options from entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public override void MapFromEntity(BoilerPendantsOptionsData entity)
        {
			// Own values are copied before the base mapping runs. MapToEntity runs in the reverse
			// order.
			Distance = entity.distance;
			Width = entity.width;
			Height = entity.height;
			Depth = entity.depth;
			Spacing = entity.spacing;
			SideOffset = entity.sideOffset;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Maps from entity to options.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.distance = Distance;
            Entity.width = Width;
            Entity.height = Height;
            Entity.depth = Depth;
            Entity.spacing = Spacing;
            Entity.sideOffset = SideOffset;
        }

        /// <summary>
        /// Determines whether this instance is fully defined.
        /// </summary>
        public bool IsFullyDefined()
        {
			// SideOffset is not required. An empty value counts as undefined.
			return !Height.IsNullOrEmpty()
				&& !Width.IsNullOrEmpty()
				&& !Depth.IsNullOrEmpty()
				&& !Distance.IsNullOrEmpty()
				&& !Spacing.IsNullOrEmpty();
        }

        /// <summary>
        /// Gets the number blocks in the PendantsOptions.
        /// </summary>
        /// <param name="boilerWidth">Width of the boiler.</param>
        /// <returns>int.</returns>
        public int GetNumBlocks(double boilerWidth)
        {
            // A zero Spacing would divide by zero, so a zero or missing Width or Spacing gives no
            // blocks.
            if (Width.IsNullOrEmptyOrZero() || Spacing.IsNullOrEmptyOrZero())
                return 0;

            // Counts the spacings that fit in the width left after both side offsets and one block
            // width, plus the first block. E.g. width 10, SideOffset 0.5, Width 1, Spacing 2:
            // floor((10 - 1 - 1) / 2) + 1 = 5. A missing SideOffset counts as 0. A boiler too
            // narrow for one block gives 0 or less.
            return MathLib.Floor((boilerWidth - (SideOffset.Result(0) * 2) - Width.Result(0)) / Spacing.Result(0)) + 1;
        }

        #region BoilerPendantsValidator

        /// <summary>
        /// Class BoilerPendantsValidator.
        /// </summary>
        private class BoilerPendantsValidator : AbstractValidator<PendantsOptions>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="BoilerPendantsValidator"/> class.
            /// </summary>
            public BoilerPendantsValidator()
            {
                // Every dimension except SideOffset is required and limited to 0..50 m.
                RuleFor(x => x.Distance)
                    .MustBeInRangeAndNotEmpty("0m", "50 m");

				RuleFor(x => x.Width)
					.MustBeInRangeAndNotEmpty("0m", "50 m");

				RuleFor(x => x.Depth)
					.MustBeInRangeAndNotEmpty("0m", "50 m");

				RuleFor(x => x.Height)
					.MustBeInRangeAndNotEmpty("0m", "50 m");

				RuleFor(x => x.Spacing)
					.MustBeInRangeAndNotEmpty("0m", "50 m");
			}
        }

        #endregion
    }

    #endregion
}
