/*
 * Wraps AddressData as an editable model whose contact, location and type fields are stored
 * through the base class's GetValue and SetValue. MapFromEntity copies each entity field into
 * these properties and then lets the base class map its part. MapToEntity creates an AddressData
 * when none is attached, lets the base class write first, and then writes each property back. The
 * static CreateFrom overloads build an instance from an entity or from another Address, and return
 * null for null input instead of constructing one.
 */
using Ixrodor.Exchange.Library.Base;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Library
{
    public class Address : EntityModel<AddressData>
    {
        #region Constructor and copy methods
        public Address() : base()
        {

        }

        protected Address(AddressData entity) : base(entity)
        {

        }

        protected Address(Address other) : base(other)
        {

        }

        /// <summary>
        /// Hides the base CreateFrom of the same name so callers get an Address; a null entity
        /// yields null rather than an empty model.
        /// </summary>
        public new static Address CreateFrom(AddressData entity)
        {
            return entity != null ? new Address(entity) : null;
        }

        public new static Address CreateFrom(Address other)
        {
            return other != null ? new Address(other) : null;
        }


        #endregion

        #region Properties

        public string Name
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Street1
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Street2
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string City
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string State
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string PostalCode
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Country
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Phone
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string CellPhone
        {
            get => GetValue<string> ();
            set => SetValue(value);
        }

        public string Email
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Website
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string FullAddress
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// Nullable, so an address without a location maps null to and from the entity unchanged.
        /// </summary>
        public GeoCoordinate? GeoLocation
        {
            get => GetValue<GeoCoordinate?>();
            set => SetValue(value);
        }

        public AddressTypes? AddressType
        {
            get => GetValue<AddressTypes?>();
            set => SetValue(value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The entity is read without a null check, so passing null throws NullReferenceException
        /// on the first assignment.
        /// </summary>
        public override void MapFromEntity(AddressData entity)
        {
            Name = entity.name;
            Street1 = entity.street1;
            Street2 = entity.street2;
            City = entity.city;
            PostalCode = entity.postalCode;
            State = entity.state;
            Country = entity.country;
            Phone = entity.phone;
            CellPhone = entity.cellPhone;
            Email = entity.email;
            Website = entity.website;
            FullAddress = entity.fullAddress;
            GeoLocation = entity.geoLocation;
            AddressType = entity.addressType;
            // The base mapping runs only after every address field has been assigned.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Lazily attaches a fresh AddressData so an Address built with the public constructor
            // can still be written out.
            if (Entity == null)
                Entity = new AddressData();
            // Base fields are written before the address fields, so the address values are the
            // last to land in Entity.
            base.MapToEntity();
            Entity.name = Name;
            Entity.street1 = Street1;
            Entity.street2 = Street2;
            Entity.city = City;
            Entity.postalCode = PostalCode;
            Entity.state = State;
            Entity.country = Country;
            Entity.phone = Phone;
            Entity.cellPhone = CellPhone;
            Entity.email = Email;
            Entity.website = Website;
            Entity.fullAddress = FullAddress;
            Entity.geoLocation = GeoLocation;
            Entity.addressType = AddressType;
        }


        #endregion
    }


}
