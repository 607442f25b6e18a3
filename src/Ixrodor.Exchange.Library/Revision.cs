/*
 * Wraps a RevisionData entity as a model holding a revision's number, author, creation time and
 * comments, copying all four fields into the model before the base mapping call, and back out
 * after the base call when writing.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;
    using Ixrodor.Exchange.Library.Base;

    using System;

    [Serializable]
    public class Revision : EntityModel<RevisionData>
    {
        public Revision() { }

        protected Revision(RevisionData entity) : base(entity) { }

        protected Revision(Revision other) : base(other) { }

        /// <summary>
        /// Both overloads return null for null input; otherwise the entity overload wraps the data
        /// and the other copies an existing Revision through the protected constructor.
        /// </summary>
        public static Revision CreateFrom(RevisionData entity) => entity is null ? null : new Revision(entity);

        public static Revision CreateFrom(Revision other) => other is null ? null : new Revision(other);

        public string Number { get => this.GetValue<string>(); set => this.SetValue(value); }

        public string Author { get => this.GetValue<string>(); set => this.SetValue(value); }

        public DateTime? CreateTime { get => this.GetValue<DateTime?>(); set => this.SetValue(value); }

        public string Comments { get => this.GetValue<string>(); set => this.SetValue(value); }

        public override void MapFromEntity(RevisionData entity)
        {
            this.Number = entity.number;
            this.Author = entity.author;
            this.CreateTime = entity.createTime;
            this.Comments = entity.comments;

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creates the entity on first write when none is attached yet, before the base call
            // and the assignments below.
            if (this.Entity is null)
                this.Entity = new RevisionData();

            base.MapToEntity();

            this.Entity.number = this.Number;
            this.Entity.author = this.Author;
            this.Entity.createTime = this.CreateTime;
            this.Entity.comments = this.Comments;            
        }
    }
}
