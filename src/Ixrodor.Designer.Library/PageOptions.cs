using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Represents a set of page output settings.
    /// </summary>
    public class PageOptions : OptionsEntityModelBase<PageOptionsData>
    {
        #region constructors

        /// <summary>
        /// Initializes an empty instance of <see cref="PageOptions"/>.
        /// </summary>
        public PageOptions()
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="PageOptions"/> using the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The data entity to initialize the model with.</param>
        protected PageOptions(PageOptionsData entity)
            : base(entity)
        {
        }

        /// <summary>
        /// Constructs an instance of <see cref="PageOptions"/> using the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other"></param>
        protected PageOptions(PageOptions other)
            : base(other)
        {
        }

        #endregion

        #region FxClassMethods

        /// <summary>
        /// Factory method to create an instance from the given data <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">The entity from which to initialize the instance.</param>
        /// <returns>
        /// If the <paramref name="entity"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="PageOptions"/>.
        /// </returns>
        public static PageOptions CreateFrom(PageOptionsData entity)
        {
            if (entity != null)
            {
                return new PageOptions(entity);
            }
            return null;
        }

        /// <summary>
        /// Factory method to create an instance from the given <paramref name="other"/> instance.
        /// </summary>
        /// <param name="other">The instance from which to initialize the new instance.</param>
        /// <returns>
        /// If the <paramref name="other"/> is null the <strong>null</strong>.  Otherwise, an instance
        /// of <see cref="PageOptions"/>.
        /// </returns>
        public static PageOptions CreateFrom(PageOptions other)
        {
            if (other != null)
            {
                return new PageOptions(other);
            }
            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets this options' parent options.
        /// </summary>
        /// <remarks>
        /// The override is here for covariance.
        /// </remarks>
        public new PageOptions ParentOptions
        {
            // A base parent that is not a PageOptions reads as null here.
            get { return base.ParentOptions as PageOptions; }
            set { base.ParentOptions = value; }
        }

        /// <summary>
        /// Gets or sets the width of a single page of output.
        /// </summary>
        public FxValue? Width
        {
            // Every getter passes true, so an unset value comes from the nearest parent in the
            // chain that has one.
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the height of a single page of output.
        /// </summary>
        public FxValue? Height
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the scale factor between pixels and
        /// <see cref="Ixrodor.Designer.Data.ScreenUnit.Inch"/>.
        /// </summary>
        public double? ScaleFactor
        {
            get { return GetValue<double?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the kind of paper on which this schema should be printed.
        /// </summary>
        public PaperKind? PaperKind
        {
            get { return GetValue<PaperKind?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the scale of the output page.
        /// </summary>
        public FxValue? PageScale
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the scale of the drawing image on the output page.
        /// </summary>
        public FxValue? DrawingScale
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the margins in inches around the edges of a printed page.
        /// </summary>
        public ThicknessFx? Margins
        {
            get { return GetValue<ThicknessFx?>(true); }
            set { SetValue(value); }
        }

        #endregion

        #region methods

        /// <summary>
        /// Gets the width of each page.
        /// </summary>
        /// <returns></returns>
        public double GetPageWidth()
        {
            // An unset Width goes through Result(0). With the non-metric defaults, 136 ft / 96
            // gives 17 in, the long side of Tabloid paper.
            return Width.Result(0) / GetScaleFactor();
        }

        /// <summary>
        /// Gets the height of each page.
        /// </summary>
        /// <returns></returns>
        public double GetPageHeight()
        {
            // With the non-metric defaults, 88 ft / 96 gives 11 in. With the metric defaults, 21 m
            // / 100 gives 21 cm.
            return Height.Result(0) / GetScaleFactor();
        }

        /// <summary>
        /// Gets the scale factor of the print model, which is used to initially layout the visuals
        /// and relate elevation and plan views.
        /// </summary>
        /// <returns>The scale factor to use.</returns>
        public double GetScaleFactor()
        {
            // An unset factor is derived as drawing scale over page scale, assuming Result returns
            // both in the same unit. For example, 1 ft / 0.125 in = 96 and 1 m / 1 cm = 100. A
            // missing side is replaced by the other, giving a ratio of 1, and both missing gives 1
            // / 1.
            if (this.ScaleFactor == null)
            {
                var drawingScale = DrawingScale ?? PageScale;
                var dScale = drawingScale.Result(1);
                var pageScale = PageScale ?? DrawingScale;
                return dScale / pageScale.Result(1);
            }

            // A stored factor of 0, or a PageScale that resolves to 0 above, makes the page width
            // and height divide by zero, which yields Infinity or NaN for doubles.
            return ScaleFactor.GetValueOrDefault();
        }

        /// <summary>
        /// Override to configure this instance according to the provided <paramref name="entity"/> instance.
        /// </summary>
        /// <param name="entity">The data entity to initialize this instance with.</param>
        public override void MapFromEntity(PageOptionsData entity)
        {
            Width = entity.width;
            Height = entity.height;
            // The stored int is cast without a range check, so values outside PaperKind pass
            // through.
            PaperKind = (PaperKind?)entity.paperKind;
            PageScale = entity.pageScale;
            DrawingScale = entity.drawingScale;
            ScaleFactor = entity.scaleFactor;
            Margins = entity.margins;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Override to save the state of this instance to the data entity provided to the constructor.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            // These are read through the inheriting getters, so values taken from ParentOptions
            // are written into this entity as its own.
            Entity.width = Width;
            Entity.height = Height;
            Entity.scaleFactor = ScaleFactor;
            Entity.margins = Margins;
            Entity.pageScale = PageScale;
            Entity.drawingScale = DrawingScale;
            Entity.paperKind = (int?)PaperKind;
        }

        /// <summary>
        /// Gets an instance of <see cref="PageOptions"/> configured for either metric or non-metric units.
        /// </summary>
        /// <param name="metric">Indicates whether the page options should be configured for metric apps.</param>
        /// <returns>A new instance of <see cref="PageOptions"/> conigured either for metric or non-metric units.</returns>
        public static PageOptions GetDefault(bool metric)
        {
            PageOptions options;

            // In both sets, ScaleFactor equals DrawingScale divided by PageScale (96 and 100).
            // Keep the three in step, or GetScaleFactor will disagree with the derived ratio.
            if (!metric)
            {
                // Each call builds a new instance, so callers may change the result without
                // affecting other defaults.
                options = new PageOptions
                {
                    Width = (FxValue)"136 ft",
                    Height = (FxValue)"88 ft",
                    PaperKind = Library.PaperKind.Tabloid,
                    Margins = new ThicknessFx((FxValue)"0.5in"),
                    PageScale = (FxValue)"0.125 in",
                    DrawingScale = (FxValue)"1ft",
                    ScaleFactor = 96,
                };
            }
            else
            {
                // Divided by 100, 29.7 m by 21 m gives 297 mm by 210 mm, which is A4 in landscape.
                options = new PageOptions
                {
                    Width = (FxValue)"29.7m",
                    Height = (FxValue)"21m",
                    PaperKind = Library.PaperKind.A4,
                    Margins = new ThicknessFx((FxValue)"1.5cm"),
                    PageScale = (FxValue)"1 cm",
                    DrawingScale = (FxValue)"1 m",
                    ScaleFactor = 100
                };
            }

            return options;
        }

        #endregion
    }
}
