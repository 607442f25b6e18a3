/*
 * Holds a page's width, height, scale factor and margins as nullable values, and maps them to and
 * from a PageData record. The convenience methods return these values multiplied by the scale
 * factor, which counts as 1 when unset; a missing width or height counts as 0.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;

namespace Ixrodor.Exchange.Library
{
    public class PageOptions : EntityModel<PageData>
    {
        #region Constructors

        public PageOptions()
        {}

        protected PageOptions(PageData entity) : base(entity)
        {}

        protected PageOptions(PageOptions other) : base(other)
        {}

        #endregion

        #region Static Constructors

        public static PageOptions CreateFrom(PageData entity)
        {
            // A null record gives null, so DrawingInfo.PlanPage stays null for a record without a
            // page.
            return entity != null ? new PageOptions(entity) : default(PageOptions);
        }

        public static PageOptions CreateFrom(PageOptions other)
        {
            return other != null ? new PageOptions(other) : default(PageOptions);
        }

        #endregion

        public double? Width { get => GetValue<double?>(); set => SetValue(value); }

        public double? Height { get => GetValue<double?>(); set => SetValue(value); }

        public double? ScaleFactor { get => GetValue<double?>(); set => SetValue(value); }

        public Thickness? Margins { get => GetValue<Thickness?>(); set => SetValue(value); }

        #region Data Methods

        public override void MapFromEntity(PageData entity)
        {
            // Map values to properties
            Width = entity.width;
            Height = entity.height;
            ScaleFactor = entity.scaleFactor;
            Margins = entity.margins;

            // The base mapping runs after the page values are set.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creates the record on first save; the base part is mapped before the page values.
            if (Entity == null) Entity = new PageData();

            base.MapToEntity();

            // Map values from properties
            Entity.width = Width;
            Entity.height = Height;
            Entity.scaleFactor = ScaleFactor;
            Entity.margins = Margins;
        }

        #endregion

        #region Convenience Methods

        public double GetPageWidth()
        {
            // For example, Width 200 with ScaleFactor 0.5 gives 100, and a null Width gives 0
            // whatever the scale.
            return Width.GetValueOrDefault() * GetPageScaleFactor();
        }

        public double GetPageHeight()
        {
            return Height.GetValueOrDefault() * GetPageScaleFactor();
        }

        public double GetPageScaleFactor()
        {
            // An unset scale counts as 1, leaving sizes unchanged.
            return ScaleFactor ?? 1;
        }

        public Thickness? GetPageMargins()
        {
            // Null margins give null rather than zero margins.
            if (Margins == null) return null;

            // Each side is multiplied by the scale; for example, Left 10 at scale 2 becomes 20.
            var left = Margins?.Left * GetPageScaleFactor();
            var top = Margins?.Top * GetPageScaleFactor();
            var right = Margins?.Right * GetPageScaleFactor();
            var bottom = Margins?.Bottom * GetPageScaleFactor();
            return new Thickness(left, top, right, bottom);
        }

        #endregion

    }
}
