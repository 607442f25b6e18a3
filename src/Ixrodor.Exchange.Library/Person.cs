/*
 * Wraps a PersonData record in a model whose properties are read and written through the base
 * class's GetValue and SetValue accessors, and copies fields between the model and the record in
 * both directions. Instances come from the static CreateFrom factories, which return null for null
 * input and otherwise run a protected constructor taking either a record or another Person.
 * MapFromEntity pulls each record field into a property and then hands the record to the base.
 * MapToEntity creates a record when none is held, lets the base write first, and then overwrites
 * the person fields. The nested Address moves through its own CreateFrom and MapAndGetEntity.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;
    using Ixrodor.Exchange.Library.Base;

    using System;

    [Serializable]
    public class Person : EntityModel<PersonData>
    {
        public Person() { }

        protected Person(PersonData entity) : base(entity) { }

        protected Person(Person other) : base(other) { }

        /// <summary>
        /// A null record yields null instead of throwing, so callers can pass an optional record
        /// and test the result.
        /// </summary>
        public static Person CreateFrom(PersonData entity) => entity is null ? null : new Person(entity);

        public static Person CreateFrom(Person other) => other is null ? null : new Person(other);        

        public string Name { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Description { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Title { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string FirstName { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string MiddleName { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string LastName { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string EmployeeNumber { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Phone { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string CellPhone { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Email { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Website { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string FullPerson { get => this.GetValue<string>(); set => this.SetValue(value); }

        public GeoCoordinate? GeoLocation { get => this.GetValue<GeoCoordinate?>(); set => this.SetValue(value); }

        public PersonTypes? PersonType { get => this.GetValue<PersonTypes?>(); set => this.SetValue(value); }

        /// <summary>
        /// Unlike the scalar properties, the address is stored through SetChildValue rather than
        /// SetValue.
        /// </summary>
        public Address Address { get => this.GetValue<Address>(); set => this.SetChildValue(value); }

        /// <summary>
        /// The entity must not be null, because its fields are read without a check. The base
        /// mapping runs only after every person field has been set.
        /// </summary>
        public override void MapFromEntity(PersonData entity)
        {
            this.Name = entity.name;
            this.Description = entity.description;
            this.Title = entity.title;
            this.FirstName = entity.firstName;
            this.LastName = entity.lastName;
            this.MiddleName = entity.middleName;
            this.EmployeeNumber = entity.employeeNo;
            this.Phone = entity.phone;
            this.CellPhone = entity.cellPhone;
            this.Email = entity.email;
            this.Website = entity.website;
            this.FullPerson = entity.fullPerson;
            this.GeoLocation = entity.geoLocation;
            this.PersonType = entity.personType;
            this.Address = Address.CreateFrom(entity.address);

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creating the record here lets a Person built with the parameterless constructor
            // still be mapped out.
            if (this.Entity is null)
                this.Entity = new PersonData();

            base.MapToEntity();

            this.Entity.name = this.Name;
            this.Entity.description = this.Description;
            this.Entity.title = this.Title;
            this.Entity.firstName = this.FirstName;
            this.Entity.lastName = this.LastName;
            this.Entity.middleName = this.MiddleName;
            this.Entity.employeeNo = this.EmployeeNumber;
            this.Entity.phone = this.Phone;
            this.Entity.cellPhone = this.CellPhone;
            this.Entity.email = this.Email;
            this.Entity.website = this.Website;
            this.Entity.fullPerson = this.FullPerson;
            this.Entity.geoLocation = this.GeoLocation;
            this.Entity.personType = this.PersonType;
            // A null Address writes null to the record; otherwise the child maps itself and its
            // record is stored.
            this.Entity.address = this.Address?.MapAndGetEntity();
        }
    }
}
