using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using System.ComponentModel;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Represents a set of options for modifying the bracing of a structure.
    /// </summary>
    public class BracingOptions : OptionsEntityModelBase<BracingOptionsData>
    {
        #region constructors

        /// <summary>
        /// Initializes an empty instance of <see cref="BracingOptions"/>.
        /// </summary>
        public BracingOptions()
        {
        }

        /// <summary>
        /// Coponstruct an instance of <see cref="BracingOptions"/> using the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The data entity to initialize the model with.</param>
        protected BracingOptions(BracingOptionsData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Construct an instance of <see cref="BracingOptions"/> using the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other"></param>
        protected BracingOptions(BracingOptions other)
            : base(other)
        {
        }

        #endregion

        #region FXClassMethods

        /// <summary>
        /// Factory method to create an instance from the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The entity from which to initialize the instance.</param>
        /// <returns>
        /// If the <paramref name="entity"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="BracingOptions"/>.
        /// </returns>
        public static BracingOptions CreateFrom(BracingOptionsData entity)
        {
            if (entity != null)
            {
                return new BracingOptions(entity);
            }
            return null;
        }

        /// <summary>
        /// Factory method to create an instance from the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other">The instance from which to initialize the new instance.</param>
        /// <returns>
        /// If the <paramref name="other"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="BracingOptions"/>.
        /// </returns>
        public static BracingOptions CreateFrom(BracingOptions other)
        {
            if (other != null)
            {
                return new BracingOptions(other);
            }
            return null;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets this options' parent options.
        /// </summary>
        /// <remarks>
        /// The override is here for covariance.
        /// </remarks>
        public new BracingOptions ParentOptions
        {
            get { return base.ParentOptions as BracingOptions; }
            set { base.ParentOptions = value; }
        }

        /// <summary>
        /// Gets or sets the type of brace to install in the structures.
        /// </summary>
        public BraceType? BraceType
        {
            get { return GetValue<BraceType?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the direction in which to install vertical braces.
        /// </summary>
        public HeadDirection? VerticalBraceDirection
        {
            get { return GetValue<HeadDirection?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the spacing, in feet, between braces.
        /// </summary>
        public int? FaceBraceSpacing
        {
            get { return GetValue<int?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the spacing, in feet, between braces.
        /// </summary>
        public int? LateralBraceSpacing
        {
            get
            {
                var result = GetValue<int?>(true);

                if (result == null)
                {
                    return FaceBraceSpacing;
                }
                return result;
            }

            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets whether to brace all internal bays evenly between the faces.
        /// </summary>
        public bool? BraceInternalBays
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets whether to brace the first sequences of the structure normal to the working plane.
        /// </summary>
        public bool? BraceWorkingFace
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets whether to always brace the first and last bays of each structural face.
        /// </summary>
        public bool? FaceBraceAtEnd
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets whether to brace the end bays of a structural face with at least one lateral
        /// or geometric brace.
        /// </summary>
        public bool? LateralBraceAtEnd
        {
            get
            {
                var result = GetValue<bool?>(true);

                if (result == null)
                {
                    return FaceBraceAtEnd;
                }

                return result;
            }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets whether to brace the sequences located under the deck levels.
        /// </summary>
        public bool? BraceInsideDecks
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the node at which to start bracing, relative to the bottom node,
        /// where '0' is the bottom node.
        /// </summary>
        public int? BaseNodeOffset
        {
            get { return GetValue<int?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes up which to brace.
        /// </summary>
        /// <remarks>
        /// Set this to '1' to only brace from the first node after the <see cref="BaseNodeOffset"/>.
        /// The end node is ignored.
        /// </remarks>
        public int? NumNodesHigh
        {
            get { return GetValue<int?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the optional distance from the bottom of the structure to
        /// begin placing braces.
        /// </summary>
        /// <remarks>
        /// Like many <see cref="FxValue"/> instances, this value is absolute no matter
        /// the current measurement system.
        /// </remarks>
        public FxValue? StartOffset
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the height above then end of the <see cref="StartOffset"/> at
        /// which to ignore braces.
        /// </summary>
        public FxValue? Height
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        #endregion

        #region methods

        /// <summary>
        /// Override to configure this instance according to the provided <paramref name="entity"/> instance.
        /// </summary>
        /// <param name="entity">The data entity to initialize this instance with.</param>
        public override void MapFromEntity(BracingOptionsData entity)
        {
            BraceType = entity.braceType;
            VerticalBraceDirection = entity.braceDirection;
            FaceBraceSpacing = entity.horizontalSpacing;
            LateralBraceSpacing = entity.lateralSpacing;

            BraceInternalBays = entity.braceInternalBays;
            BraceInsideDecks = entity.braceInsideDecks;
            FaceBraceAtEnd = entity.faceBraceAtEnd;
            LateralBraceAtEnd = entity.lateralBraceAtEnd;
            BraceWorkingFace = entity.braceWorkingFace;
            BaseNodeOffset = entity.baseNodeOffset;
            NumNodesHigh = entity.numNodes;
            StartOffset = entity.startOffset;
            Height = entity.height;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Override to save the state of this instance to the data entity provided to the constructor.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            Entity.braceType = GetProperty(() => BraceType);
            Entity.braceDirection = GetProperty(() => VerticalBraceDirection);
            Entity.braceInternalBays = GetProperty(() => BraceInternalBays);
            Entity.braceInsideDecks = GetProperty(() => BraceInsideDecks);
            Entity.faceBraceAtEnd = GetProperty(() => FaceBraceAtEnd);
            Entity.lateralBraceAtEnd = GetProperty(() => LateralBraceAtEnd);
            Entity.braceWorkingFace = GetProperty(() => BraceWorkingFace);
            Entity.baseNodeOffset = GetProperty(() => BaseNodeOffset);
            Entity.numNodes = GetProperty(() => NumNodesHigh);
            Entity.startOffset = GetProperty(() => StartOffset);
            Entity.height = GetProperty(() => Height);
            Entity.horizontalSpacing = GetProperty(() => FaceBraceSpacing);
            Entity.lateralSpacing = GetProperty(() => LateralBraceSpacing);
        }

        /// <summary>
        /// Inherit values from the given <paramref name="other"/> parent options.
        /// </summary>
        /// <param name="other"></param>
        public void InheritFrom(BracingOptions other)
        {
            if (other == null)
            {
                return;
            }

            BraceType = BraceType ?? other.BraceType;
            VerticalBraceDirection = VerticalBraceDirection ?? other.VerticalBraceDirection;
            FaceBraceSpacing = FaceBraceSpacing ?? other.FaceBraceSpacing;
            LateralBraceSpacing = GetValue<int?>(true, nameof(LateralBraceSpacing)) ?? other.LateralBraceSpacing;
            BraceInternalBays = BraceInternalBays ?? other.BraceInternalBays;
            BraceInsideDecks = BraceInsideDecks ?? other.BraceInsideDecks;
            FaceBraceAtEnd = FaceBraceAtEnd ?? other.FaceBraceAtEnd;
            LateralBraceAtEnd = GetValue<bool?>(true, nameof(LateralBraceAtEnd)) ?? other.LateralBraceAtEnd;
            BraceWorkingFace = BraceWorkingFace ?? other.BraceWorkingFace;
            BaseNodeOffset = BaseNodeOffset ?? other.BaseNodeOffset;
            NumNodesHigh = NumNodesHigh ?? other.NumNodesHigh;
            StartOffset = StartOffset ?? other.StartOffset;
            Height = Height ?? other.Height;
        }

        /// <summary>
        /// Convenience method to create and configure a new instance of <see cref="BracingOptions"/>.
        /// </summary>
        /// <returns>A new <see cref="BracingOptions"/> instance.</returns>
        /// <remarks>
        /// This method uses values from the current application settings to initialize the
        /// new option instance.
        /// </remarks>
        public static BracingOptions DefaultOptions()
        {
            return new BracingOptions
            {
                FaceBraceSpacing = AppSettings.Default.FaceBraceSpacing,
                BraceType = SettingsManager.BraceType,
            };
        }
        #endregion
    }
}
