/*
 * Holds the tie layout settings for a designer item as eleven nullable values, with mapping to and
 * from a TieOptionsData record. MapFromEntity copies record fields into the properties and then
 * lets the base class finish; MapToEntity lets the base run first and then writes every property
 * back onto Entity. A null property means "not set here": InheritFrom fills only those gaps from
 * another options object, so settings can be layered over a parent. DefaultBoilerTieOptions gives
 * a starting set of four values.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class TieOptions : OptionsEntityModelBase<TieOptionsData>
    {
        #region Constructors

        public TieOptions()
        {
        }

        protected TieOptions(TieOptionsData entity) : base(entity)
        {
        }

        protected TieOptions(TieOptions other) : base(other)
        {
        }

        /// <summary>
        /// Null input gives null, not an empty options object, so callers must check the result.
        /// </summary>
        public static TieOptions CreateFrom(TieOptionsData entity)
        {
            return entity != null ? new TieOptions(entity) : null;
        }

        public static TieOptions CreateFrom(TieOptions other)
        {
            return other != null ? new TieOptions(other) : null;
        }

        #endregion Constructors

        /// <summary>
        /// Hides the base ParentOptions with a typed view; the "as" cast means a parent that is not
        /// a TieOptions reads back as null, while the setter stores any value through the base.
        /// </summary>
        new public TieOptions ParentOptions
        {
            get => base.ParentOptions as TieOptions;
            set => base.ParentOptions = value;
        }

        #region Properties

        public int? StartLevel
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public FxValue? MinVerticalSpacing
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public double? HeightToBaseRatio
        {
            get => GetValue<double?>();
            set => SetValue(value);
        }

        public int? VerticalSpacing
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public int? HorizontalSpacing
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public int? NodeOffset
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }

        public FxValue? StartOffset
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public FxValue? TubeExtension
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public FxValue? WindowTieOpening
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public bool? AddTieToEnd
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public TieType? TieType
        {
            get => GetValue<TieType?>();
            set => SetValue(value);
        }

        #endregion Properties

        #region Class Overrides

        /// <summary>
        /// Properties are assigned before base.MapFromEntity runs, so the base step sees this
        /// type's values already loaded.
        /// </summary>
        public override void MapFromEntity(TieOptionsData entity)
        {
            StartLevel = entity.startLevel;
            NodeOffset = entity.nodeOffset;
            StartOffset = entity.startOffset;
            TieType = entity.tieType;
            TubeExtension = entity.tubeExtension;
            WindowTieOpening = entity.windowTieOpening;
            HorizontalSpacing = entity.horizontalSpacing;
            VerticalSpacing = entity.verticalSpacing;
            MinVerticalSpacing = entity.minVerticalSpacing;
            HeightToBaseRatio = entity.heightToBaseRatio;
            AddTieToEnd = entity.addTieToEnd;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// The base mapping runs first and the tie fields are written afterwards, so this type's
        /// values are the last ones placed on Entity.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.startLevel = GetProperty(() => StartLevel);
            Entity.nodeOffset = GetProperty(() => NodeOffset);
            Entity.startOffset = GetProperty(() => StartOffset);
            Entity.tieType = GetProperty(() => TieType);
            Entity.tubeExtension = GetProperty(() => TubeExtension);
            Entity.windowTieOpening = GetProperty(() => WindowTieOpening);
            Entity.horizontalSpacing = GetProperty(() => HorizontalSpacing);
            Entity.verticalSpacing = GetProperty(() => VerticalSpacing);
            Entity.minVerticalSpacing = GetProperty(() => MinVerticalSpacing);
            Entity.heightToBaseRatio = GetProperty(() => HeightToBaseRatio);
            Entity.addTieToEnd = GetProperty(() => AddTieToEnd);
        }

        #endregion Class Overrides

        /// <summary>
        /// Only properties that are still null take the other object's value; values already set
        /// here win. For example, with StartLevel 2 here and 0 in other, StartLevel stays 2, while
        /// a null NodeOffset takes other's NodeOffset. A null argument leaves everything unchanged.
        /// </summary>
        public void InheritFrom(TieOptions other)
        {
            if (other == null)
                return;

            StartLevel = StartLevel ?? other.StartLevel;
            NodeOffset = NodeOffset ?? other.NodeOffset;
            StartOffset = StartOffset ?? other.StartOffset;
            TieType = TieType ?? other.TieType;
            TubeExtension = TubeExtension ?? other.TubeExtension;
            WindowTieOpening = WindowTieOpening ?? other.WindowTieOpening;
            HorizontalSpacing = HorizontalSpacing ?? other.HorizontalSpacing;
            VerticalSpacing = VerticalSpacing ?? other.VerticalSpacing;
            MinVerticalSpacing = MinVerticalSpacing ?? other.MinVerticalSpacing;
            HeightToBaseRatio = HeightToBaseRatio ?? other.HeightToBaseRatio;
            AddTieToEnd = AddTieToEnd ?? other.AddTieToEnd;
        }

        /// <summary>
        /// Only TieType, HorizontalSpacing, VerticalSpacing and StartLevel are given here, so the
        /// other seven properties stay unset and can later be filled through InheritFrom.
        /// </summary>
        public static TieOptions DefaultBoilerTieOptions()
        {
            return new TieOptions
            {
                TieType = SettingsManager.TieType,
                HorizontalSpacing = 2,
                VerticalSpacing = 1,
                StartLevel = 0
            };
        }
    }
}
