/*
 * Wraps a stored DrawingData record as a model whose properties are kept through GetValue and
 * SetValue. MapFromEntity copies the record's fields into the properties, and MapToEntity writes
 * them back. Transform and PlanPage are child models: they are built from the record's nested data
 * with CreateFrom and turned back into nested data with MapAndGetEntity.
 */
using System;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
	public class Drawing : EntityModel<DrawingData>
	{
		public Drawing()
		{
		}

		protected Drawing(DrawingData model) : base(model)
		{
		}

		protected Drawing(Drawing other) : base(other)
		{
		}

		/// <summary>
		/// A null entity gives a null model rather than an empty one.
		/// </summary>
		public static Drawing CreateFrom(DrawingData entity) =>
			entity is null ? null : new Drawing(entity);

		public static Drawing CreateFrom(Drawing other) =>
			other is null ? null : new Drawing(other);


		public string DrawingNumber
		{
			get => GetValue<string>();
			set => SetValue(value);
		}

		public Transform Transform
		{
			get => GetValue<Transform>();
			set => SetChildValue(value);
		}

		public PageOptions PlanPage
		{
			get => GetValue<PageOptions>();
			set => SetChildValue(value);
		}

		public string VisioFilePath
		{
			get => GetValue<string>();
			set => SetValue(value);
		}

		public DateTime? LastWriteTime
		{
			get => GetValue<DateTime?>();
			set => SetValue(value);
		}

		/// <summary>
		/// A plain auto-property: it is not stored through GetValue or SetValue and is not copied
		/// to or from the entity.
		/// </summary>
		public string TypeName { get; set; }

		public override void MapFromEntity(DrawingData entity)
		{
			DrawingNumber = entity.drawingNo;
			VisioFilePath = entity.visioFilePath;
			LastWriteTime = entity.lastWriteTime;

			// Child properties go through SetChildValue rather than SetValue.
			Transform = Transform.CreateFrom(entity.transform);
			PlanPage = PageOptions.CreateFrom(entity.planPage);

			base.MapFromEntity(entity);
		}

		public override void MapToEntity()
		{
			base.MapToEntity();

			Entity.drawingNo = DrawingNumber;

			Entity.visioFilePath = GetProperty(() => VisioFilePath); //must get and set it, otherwise it thinks it didn't change...
			Entity.lastWriteTime = GetProperty(() => LastWriteTime);

			// A null child writes null to the entity rather than leaving its previous value in
			// place.
			Entity.transform = GetProperty(() => Transform)?.MapAndGetEntity();
			Entity.planPage = GetProperty(() => PlanPage)?.MapAndGetEntity();
		}
	}
}
