using Ixrodor.Designer.Data;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Represents a placeholder set of options.
    /// </summary>
    public class DummyOptions : OptionsEntityModelBase<DummyOptionsData>
    {
        #region constructors

        /// <summary>
        /// Initializes an empty instance of <see cref="DummyOptions"/>.
        /// </summary>
        public DummyOptions()
        {
        }

        /// <summary>
        /// Coponstruct an instance of <see cref="DummyOptions"/> using the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The data entity to initialize the model with.</param>
        protected DummyOptions(DummyOptionsData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Construct an instance of <see cref="DummyOptions"/> using the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other"></param>
        protected DummyOptions(DummyOptions other)
            : base(other)
        {
        }

        /// <summary>
        /// Override to initialize the state of this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region FXClassMethods

        /// <summary>
        /// Factory method to create an instance from the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The entity from which to initialize the instance.</param>
        /// <returns>
        /// If the <paramref name="entity"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="DummyOptions"/>.
        /// </returns>
        public static DummyOptions CreateFrom(DummyOptionsData entity)
        {
            if (entity != null)
            {
                return new DummyOptions(entity);
            }
            return null;
        }

        /// <summary>
        /// Factory method to create an instance from the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other">The instance from which to initialize the new instance.</param>
        /// <returns>
        /// If the <paramref name="other"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="DummyOptions"/>.
        /// </returns>
        public static DummyOptions CreateFrom(DummyOptions other)
        {
            if (other != null)
            {
                return new DummyOptions(other);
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
        public new DummyOptions ParentOptions
        {
            get { return base.ParentOptions as DummyOptions; }
            set { base.ParentOptions = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return GetValue<string>(true); }
            set { SetValue(value); }
        }

        #endregion
        #region methods

        /// <summary>
        /// Override to configure this instance according to the provided <paramref name="entity"/> instance.
        /// </summary>
        /// <param name="entity">The data entity to initialize this instance with.</param>
        public override void MapFromEntity(DummyOptionsData entity)
        {
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Override to save the state of this instance to the data entity provided to the constructor.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
        }

        #endregion
    }



}
