/*
 * Keeps one Person per role in a dictionary keyed by PersonTypes, with a named property for each
 * of nine roles that reads and writes that role's entry, so callers can use either the named
 * properties or the dictionary API itself.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;

    using System;
    using System.Collections.Generic;

    [Serializable]
    public class People : Dictionary<PersonTypes, Person>
    {
        /// <summary>
        /// Reading goes through GetValueOrNull with the role key; assigning uses the indexer, which
        /// adds or replaces the entry, so assigning null stores a null value under the key instead
        /// of removing it.
        /// </summary>
        public Person Inspector { get => this.GetValueOrNull(PersonTypes.Inspector); set => this[PersonTypes.Inspector] = value; }

        public Person Requester { get => this.GetValueOrNull(PersonTypes.Requester); set => this[PersonTypes.Requester] = value; }

        public Person Estimator { get => this.GetValueOrNull(PersonTypes.Estimator); set => this[PersonTypes.Estimator] = value; }

        public Person Planner { get => this.GetValueOrNull(PersonTypes.Planner); set => this[PersonTypes.Planner] = value; }

        public Person Scaffolder { get => this.GetValueOrNull(PersonTypes.Scaffolder); set => this[PersonTypes.Scaffolder] = value; }

        public Person Approver { get => this.GetValueOrNull(PersonTypes.Approver); set => this[PersonTypes.Approver] = value; }

        public Person FinalApprover { get => this.GetValueOrNull(PersonTypes.FinalApprover); set => this[PersonTypes.FinalApprover] = value; }

        public Person SalesRep { get => this.GetValueOrNull(PersonTypes.SalesRep); set => this[PersonTypes.SalesRep] = value; }

        public Person ServiceRep { get => this.GetValueOrNull(PersonTypes.ServiceRep); set => this[PersonTypes.ServiceRep] = value; }
    }
}
