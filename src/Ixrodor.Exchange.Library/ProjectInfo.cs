/*
 * Wraps a ProjectData record in a model holding job identifiers, dates, two addresses, a
 * coordinate and a list of custom properties, and copies them between the model and the record in
 * both directions. Initialize runs the base setup and then installs an empty custom property list,
 * so MapFromEntity can clear and refill the list without a null check. Reading a record sets each
 * scalar, rebuilds both addresses and the list, and then defers to the base. Writing creates a
 * record if none is held, lets the base write first, and then overwrites the project fields,
 * nested addresses and list.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;
    using Ixrodor.Exchange.Library.Base;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class ProjectInfo : EntityModel<ProjectData>
    {
        public ProjectInfo() { }

        protected ProjectInfo(ProjectData entity) : base(entity) { }

        protected ProjectInfo(ProjectInfo other) : base(other) { }

        protected override void Initialize()
        {
            base.Initialize();

            // Events are suppressed only for this using block, so installing the starting list
            // does not go through the normal change notifications.
            using(this.SuppressEvents())
            {
                this.CustomProperties = new CustomPropertyList();
            }
        }

        /// <summary>
        /// A null argument returns null instead of throwing.
        /// </summary>
        public static ProjectInfo CreateFrom(ProjectData entity) => entity is null ? null : new ProjectInfo(entity);

        public static ProjectInfo CreateFrom(ProjectInfo other) => other is null ? null : new ProjectInfo(other);

        public string Name { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Description { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string JobNumber { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string OrderNumber { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string TagNumber { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string ContractNumber { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Customer { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Branch { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Area { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Notes { get => this.GetValue<string>(); set => this.SetValue(value); }

        public GeoCoordinate? GeoLocation { get => this.GetValue<GeoCoordinate?>(); set => this.SetValue(value); }

        public Address SiteLocation { get => this.GetValue<Address>(); set => this.SetChildValue(value); }

        public Address OfficeLocation { get => this.GetValue<Address>(); set => this.SetChildValue(value); }

        public DateTime? BidDate { get => this.GetValue<DateTime?>(); set => this.SetValue(value); }

        public DateTime? AwardDate { get => this.GetValue<DateTime?>(); set => this.SetValue(value); }

        /// <summary>
        /// Like the two addresses, the list is assigned through SetChildValue rather than SetValue.
        /// </summary>
        public CustomPropertyList CustomProperties { get => this.GetValue<CustomPropertyList>(); set => this.SetChildValue(value); }

        /// <summary>
        /// The entity must not be null. The dates and the coordinate are nullable, so missing
        /// values on the record carry over as null.
        /// </summary>
        public override void MapFromEntity(ProjectData entity)
        {
            this.Name = entity.name;
            this.Description = entity.description;
            this.JobNumber = entity.jobNumber;
            this.OrderNumber = entity.orderNumber;
            this.TagNumber = entity.tagNumber;
            this.ContractNumber = entity.contractNumber;
            this.Customer = entity.customer;
            this.Branch = entity.branch;
            this.Area = entity.area;
            this.Notes = entity.notes;
            this.BidDate = entity.bidDate;
            this.AwardDate = entity.awardDate;
            this.GeoLocation = entity.geoLocation;
            this.SiteLocation = Address.CreateFrom(entity.siteLocation);
            this.OfficeLocation = Address.CreateFrom(entity.officeLocation);

            // Clearing first makes the mapping replace the list rather than append to it, so
            // mapping the same record twice still leaves one copy of each property. A null or
            // empty list on the record leaves the model list empty.
            this.CustomProperties.Clear();
            if(!entity.customProperties.IsNullOrEmpty())
            {
                this.CustomProperties.AddItems(entity.customProperties.Select(x => CustomProperty.CreateFrom(x)));
            }

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            if (this.Entity is null)
                this.Entity = new ProjectData();

            base.MapToEntity();

            this.Entity.name = this.Name;
            this.Entity.description = this.Description;
            this.Entity.jobNumber = this.JobNumber;
            this.Entity.orderNumber = this.OrderNumber;
            this.Entity.tagNumber = this.TagNumber;
            this.Entity.contractNumber = this.ContractNumber;
            this.Entity.customer = this.Customer;
            this.Entity.branch = this.Branch;
            this.Entity.area = this.Area;
            this.Entity.notes = this.Notes;
            this.Entity.bidDate = this.BidDate;
            this.Entity.awardDate = this.AwardDate;
            this.Entity.geoLocation = this.GeoLocation;
            this.Entity.siteLocation = this.SiteLocation?.MapAndGetEntity();
            this.Entity.officeLocation = this.OfficeLocation?.MapAndGetEntity();
            // An empty model list writes null rather than an empty list. Otherwise the models
            // returned by GetEntityModels(true) are copied into a new List, so the record does not
            // hold the enumerable that was returned.
            this.Entity.customProperties = this.CustomProperties.IsNullOrEmpty() ? null : 
                                           new List<CustomPropertyData>(this.CustomProperties.GetEntityModels(true));
        }
    }
}
