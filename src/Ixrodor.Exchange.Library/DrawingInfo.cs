/*
 * Holds a drawing's transform, file name, description, number, modification time, units and plan
 * page, and maps them to and from a DrawingData record. Transform and PlanPage are nested models,
 * built from the record with CreateFrom and written back with MapAndGetEntity, so a null section
 * stays null both ways. ScaleFactor reads through PlanPage when one exists and creates it when
 * written.
 */
using System;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;

namespace Ixrodor.Exchange.Library
{
    public class DrawingInfo : EntityModel<DrawingData>
    {
        #region Constructors

        public DrawingInfo()
        {}

        protected DrawingInfo(DrawingData entity) : base(entity)
        {}

        protected DrawingInfo(DrawingInfo other) : base(other)
        {}

        #endregion

        #region Static Constructors

        public static DrawingInfo CreateFrom(DrawingData entity)
        {
            // A null record gives null, which MapFromEntity in Document uses to leave Drawing
            // unset.
            return entity != null ? new DrawingInfo(entity) : null;
        }

        public static DrawingInfo CreateFrom(DrawingInfo other)
        {
            return other != null ? new DrawingInfo(other) : null;
        }

        #endregion

        #region Properties

        public Transform Transform { get => GetValue<Transform>(); set => SetChildValue(value); }
        public string FileName { get => GetValue<string>(); set => SetValue(value); }
        public string Description { get => GetValue<string>(); set => SetValue(value); }
        public string Number { get => GetValue<string>(); set => SetValue(value); }
        public DateTime? LastModified { get => GetValue<DateTime?>(); set => SetValue(value); }
        public UnitSystem? Units { get => GetValue<UnitSystem?>(); set => SetValue(value); }
        public PageOptions PlanPage { get => GetValue<PageOptions>(); set => SetValue(value); }

        #endregion

        #region Convenience Properties

        /// <summary>
        /// Falls back to 1 when there is no plan page or its scale is null; for example, no
        /// PlanPage reads as 1. Setting 0.5 creates a PageOptions through GetPlanPage and stores
        /// 0.5, so the value then reads back as 0.5.
        /// </summary>
        public double ScaleFactor
        {
            get => PlanPage?.ScaleFactor ?? 1;
            set => GetPlanPage().ScaleFactor = value;
        }

        #endregion

        #region Data Methods

        public override void MapFromEntity(DrawingData entity)
        {
            // Map values to properties
            Transform = Transform.CreateFrom(entity.transform);
            FileName = entity.fileName;
            Description = entity.description;
            Number = entity.number;
            LastModified = entity.lastModified;
            Units = entity.units;
            PlanPage = PageOptions.CreateFrom(entity.planPage);

            // The base mapping runs after all properties are set.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creates the record on first save, and the base part is mapped before the drawing
            // fields.
            if (Entity == null) Entity = new DrawingData();

            base.MapToEntity();

            // Map values from properties
            Entity.transform = Transform?.MapAndGetEntity();
            Entity.fileName = FileName;
            Entity.description = Description;
            Entity.number = Number;
            Entity.lastModified = LastModified;
            Entity.units = Units;
            Entity.planPage = PlanPage?.MapAndGetEntity();
        }

        #endregion

        #region Convenience Methods

        /// <summary>
        /// Creates and stores an empty PageOptions on first use, so later calls and the ScaleFactor
        /// setter share one instance.
        /// </summary>
        public PageOptions GetPlanPage()
        {
            return PlanPage ?? (PlanPage = new PageOptions());
        }

        #endregion

    }
}
