/*
 * Models one catalogue material that lives in the master LiteDB file. Its plain properties are
 * held in the base model's value store and copied to and from a MaterialData record by MapToEntity
 * and MapFromEntity. Fetch and Load read a record, Save writes it back with an upsert, and Delete
 * removes it, each opening its own repository on the master file path. Several geometric options
 * (angle, spacing, depth, offsets) are kept as formula strings inside CustomOptions and turned
 * back into FxValue on every read. A group of comparison helpers checks the stored lengths against
 * a target, using a default tolerance of 1 or an interval of offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System.Linq.Expressions;
using FluentValidation;

namespace Ixrodor.Designer.Library
{
    public class Material : DbEntityModel<Material, MaterialData>
    {
        /// <summary>
        /// Constructors
        /// </summary>
        static Material()
        {
            // The static constructor runs once, before the first Material is created or any static
            // member of Material is used, so the flag is set before any fetch or save.
            Material.useMasterDb = true;
        }
        public Material()
        {
        }
        protected Material(MaterialData entity) : base(entity)
        {
        }
        /// <summary>
        /// OldId is cleared on copies, so StockMaterial is false for a copy until an OldId with the
        /// stock prefix is set again.
        /// </summary>
        protected Material(Material other) : base(other)
        {
            this.OldId = null;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // CustomOptions and PartMods must exist before MapFromEntity runs, because it clears
            // their Items without checking for null.
            using (SuppressEvents())
            {
                Validator = new MaterialValidator();
                CustomOptions = new MaterialOptions();
                PartMods = new PartModList();
            }
        }

        /// <summary>
        /// Fetch overrides
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public static Material Fetch(Expression<Func<MaterialData, bool>> criteria)
        {
            // Always mark as clean when fetching
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean());
        }

        /// <summary>
        /// Builds an id predicate and goes through the criteria overload, so the copy made from the
        /// record is also marked clean.
        /// </summary>
        public static Material Fetch(LiteDB.ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        protected static MaterialData FetchEntity(Expression<Func<MaterialData, bool>> criteria)
        {
            // FirstOrDefault gives null when no record matches, so callers must handle a null
            // entity.
            return FetchEntities(criteria).FirstOrDefault();
        }

        protected static MaterialData FetchEntity(LiteDB.ObjectId id) => FetchEntity(x => x.id == id);

        protected static IEnumerable<MaterialData> FetchEntities(Expression<Func<MaterialData, bool>> criteria)
        {
            // A null predicate is refused here, which is why Load swaps in an id predicate before
            // calling.
            if (criteria == null)
                throw new IxrodorException("Criteria is required");
            using (var rep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var col = rep.Database.GetCollection<MaterialData>();
                if (col == null)
                    return Enumerable.Empty<MaterialData>();
                // ToList reads every match while the repository is still open; a lazy result would
                // be enumerated only after the using block has disposed it.
                return col.Find(criteria).ToList();
            }
        }

        #region Simple Properties

        public string PartNumber { get => GetValue<string>(); set => SetValue(value); }
        public string OldId { get => GetValue<string>(); set => SetValue(value); }
        public string Description { get => GetValue<string>(); set => SetValue(value); }
        public string Manufacturer { get => GetValue<string>(); set => SetValue(value); }
        public string Version { get => GetValue<string>(); set => SetValue(value); }
        public string Notes { get => GetValue<string>(); set => SetValue(value); }
        public FxValue? Length { get => GetValue<FxValue?>(); set => SetValue(value); }
        public FxValue? ActualLength { get => GetValue<FxValue?>(); set => SetValue(value); }
        public FxValue? Width { get => GetValue<FxValue?>(); set => SetValue(value); }
        public FxValue? Height { get => GetValue<FxValue?>(); set => SetValue(value); }
        public FxValue? Weight { get => GetValue<FxValue?>(); set => SetValue(value); }
        public MaterialGroup? MaterialGroup { get => GetValue<MaterialGroup?>(); set => SetValue(value); }
        public SystemTypes? SupportedSystems { get => GetValue<SystemTypes?>(); set => SetValue(value); }
        public bool? Active { get => GetValue<bool?>(); set => SetValue(value); }
        /// <summary>
        /// When no value was stored, this is true only for the Warning group: a stored null with
        /// group Warning reads true, and with any other group or no group it reads false.
        /// </summary>
        public bool? IsInternal { get => GetValue<bool?>() ?? MaterialGroup == Exchange.Core.MaterialGroup.Warning; set => SetValue(value); }
        public System.Drawing.Color? Color { get => GetValue<System.Drawing.Color?>(); set => SetValue(value); }
        public MaterialOptions CustomOptions { get => GetValue<MaterialOptions>(); set => SetChildValue(value); }
        public PartModList PartMods { get => GetValue<PartModList>(); set => SetChildValue(value); }

        #endregion

        #region Custom Properties

        public FxValue? ActualOrLength => ActualLength ?? Length;
        /// <summary>
        /// Compares Length with ActualOrLength, so a material with no ActualLength gives 0; Length
        /// 100 and ActualLength 98 give 2.
        /// </summary>
        public double ActualLengthDiff() => System.Math.Abs(Length.Result(0) - ActualOrLength.Result(0));
        /// <summary>
        /// The vertical type from the options is cast to int, and it becomes the None value when
        /// there are no options.
        /// </summary>
        public int MaterialType => (int)(CustomOptions?.VerticalType ?? Exchange.Core.Materials.VerticalType.None);
        public System.Drawing.Color CustomColor
        {
            // An unset Color falls back to the group's colour, with DimGray passed to
            // GetMaterialColor as the default; assigning Color.Empty clears the stored colour, so
            // the fallback applies again.
            get => Color ?? MaterialGroup.GetValueOrDefault().GetMaterialColor(System.Drawing.Color.DimGray);
            set => Color = value.IsEmpty ? default(System.Drawing.Color?) : value;
        }

        /// <summary>
        /// Although typed bool?, this never returns null: it is true only when OldId is non-empty
        /// and starts with the stock prefix.
        /// </summary>
        public bool? StockMaterial => !OldId.IsNullOrEmpty() && OldId.StartsWith(MaterialMaster.MatIdPrefix);

        public string DisplayText => $"{PartNumber} | {Description}";

        public string DisplayLongText => $"{Length?.DisplayFormula(2)} | {PartNumber} | {Description}";

        /// <summary>
        /// Joins every option as key=value, for example "A=1, B=2", and gives an empty string when
        /// there are no options.
        /// </summary>
        public string Display_CustomOptions => CustomOptions.Items.IsNullOrEmpty() ? string.Empty : string.Join(", ", CustomOptions.Items.Select(x=>$"{x.Key}={x.Value}"));

        public bool HasOptionValue(string value, bool exactMatch = false) => CustomOptions.HasCustomPropertyValue(value, exactMatch);
        public bool HasOptionValue(Enum value) => HasOptionValue(value.ToString());
        public bool HasCustomOptionKey(string key) => CustomOptions.HasCustomPropertyKey(key);

        public SystemTypes SystemTypes { get => SupportedSystems.GetValueOrDefault(); set => SupportedSystems = value; }

        public string DisplayLength => Length?.DisplayFormula();
        public string DisplayWidth => Width?.DisplayFormula();

        public double ActivePriority
        {
            // An inactive material always reports -1; an active or unset one reports its stored
            // priority, or 1 if none. The setter writes the priority even when inactive, so the
            // getter still returns -1 until Active changes.
            get { return (Active == false) ? -1 : (CustomOptions?.Priority ?? 1d); }
            set { CustomOptions.Priority = value; }
        }

        public FxValue? Angle
        {
            // The angle lives in CustomOptions as a formula string, so each read builds a new
            // FxValue, and setting null stores null. Since the value is not held in this model's
            // own store, the setter raises the change for Angle itself.
            get => FxValue.CreateAngle(CustomOptions.Angle);
            set
            {
                CustomOptions.Angle = value?.Formula();
                RaisePropertiesChanged(nameof(Angle));
            }
        }
        public FxValue? Spacing
        {
            // Spacing, Depth, EndOffset and StartOffset follow the same pattern as Angle but are
            // rebuilt as distances.
            get => FxValue.CreateDistance(CustomOptions.Spacing);
            set
            {
                CustomOptions.Spacing = value?.Formula();
                RaisePropertiesChanged(nameof(Spacing));
            }
        }
        public FxValue? Depth
        {
            get => FxValue.CreateDistance(CustomOptions.Depth);
            set
            {
                CustomOptions.Depth = value?.Formula();
                RaisePropertiesChanged(nameof(Depth));
            }
        }
        public FxValue? EndOffset
        {
            get => FxValue.CreateDistance(CustomOptions.EndOffset);
            set
            {
                CustomOptions.EndOffset = value?.Formula();
                RaisePropertiesChanged(nameof(EndOffset));
            }
        }
        public FxValue? StartOffset
        {
            get => FxValue.CreateDistance(CustomOptions.StartOffset);
            set
            {
                CustomOptions.StartOffset = value?.Formula();
                RaisePropertiesChanged(nameof(StartOffset));
            }
        }

        #endregion


        #region DataHelper Methods

        public override void Load(Expression<Func<MaterialData, bool>> criteria)
        {
            // With no predicate, the model reloads itself by Id; if Id is also null, FetchEntities
            // throws.
            if (criteria == null && Id != null)
                criteria = x => x.id == Id;
            Entity = FetchEntities(criteria).FirstOrDefault();
            // When nothing matches, Entity is set to null, but the property values already held
            // are left unchanged.
            if (Entity == null)
                return;
            MapFromEntity(Entity);
            MarkClean(true);
        }

        public override void Save()
        {
            // MapToEntity creates Entity if needed, so a new material is inserted on its first
            // save. Id is taken from the record only when the upsert reports success, yet the
            // model is marked clean either way.
            MapToEntity();
            using (var rep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                if (rep.Upsert(Entity))
                    Id = Entity.id;
                MarkClean();
            }
        }

        public override void Delete()
        {
            // A model never saved has no record id, so there is nothing to delete; Entity is
            // cleared and IsDeleted is set only when the repository confirms the delete.
            if (Entity?.id == null)
                return;
            using (var rep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                if (rep.Delete<MaterialData>(Entity.id))
                {
                    Entity = null;
                    IsDeleted = true;
                }
            }
        }

        public override void MapFromEntity(MaterialData entity)
        {
            Id = entity.id;
            PartNumber = entity.partNo;
            OldId = entity.oldId;
            Description = entity.description;
            Manufacturer = entity.manufacturer;
            Notes = entity.notes;
            Version = entity.version;

            Length = entity.length;
            ActualLength = entity.actualLength;
            Height = entity.height;
            Width = entity.width;
            Weight = entity.weight;

            MaterialGroup = entity.materialGroup;
            // Records without an active flag load as active, which keeps their ActivePriority at
            // the stored value instead of -1.
            Active = entity.active ?? true;
            IsInternal = entity.isInternal;
            // The colour is stored as an ARGB int, the inverse of the ToArgb call in MapToEntity.
            Color = entity.color == null ? null : System.Drawing.Color.FromArgb(entity.color.Value);
            SupportedSystems = entity.systems;

            // Both lists are cleared before they are filled, so loading twice does not duplicate
            // options or part mods.
            CustomOptions.Items.Clear();
            if (entity.customOptions.IsNullOrEmpty() == false)
                CustomOptions.AddItems(entity.customOptions.Select(x => CustomProperty.CreateFrom(x)));

            PartMods.Items.Clear();
            if (entity.partMods.IsNullOrEmpty() == false)
                PartMods.AddItems(entity.partMods.Select(x => PartMod.CreateFrom(x)));

            // Part mods can also arrive as a "PartMods" custom option. They are appended to the
            // mods from partMods and the option is removed, so the next save writes them only to
            // partMods.
            if (CustomOptions.Items.Any(x => x.Key == "PartMods"))
            {
                PartMods.AddItems(CustomOptions.GetCustomPropertyValue<List<PartModData>>("PartMods").Select(x => PartMod.CreateFrom(x)));
                CustomOptions.RemoveItem(CustomOptions["PartMods"]);
            }

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // A model that was built without a record gets a fresh one here, and base mapping then
            // runs against it.
            if (Entity == null)
                Entity = new MaterialData();
            base.MapToEntity();
            CustomOptions.MapToChildEntities();

            Entity.partNo = PartNumber;
            Entity.oldId = OldId;
            Entity.description = Description;
            Entity.manufacturer = Manufacturer;
            Entity.notes = Notes;
            Entity.version = Version;
            // The timestamp is reset on every mapping, even when no value changed.
            Entity.lastModified = DateTime.Now;

            Entity.length = Length;
            Entity.actualLength = ActualLength;
            Entity.height = Height;
            Entity.width = Width;
            Entity.weight = Weight;

            Entity.materialGroup = MaterialGroup;
            Entity.active = Active;
            Entity.isInternal = IsInternal;
            Entity.color = Color?.ToArgb();

            Entity.systems = SupportedSystems;

            // Empty collections are stored as null, not as empty lists.
            if (PartMods.Items.IsNullOrEmpty())
                Entity.partMods = null;
            else
                Entity.partMods = PartMods.GetEntityModels(true)?.ToList();

            if (CustomOptions.Items.IsNullOrEmpty())
                Entity.customOptions = null;
            else
            {
                // A new options container is built on each mapping, so options removed from the
                // model do not linger in the record.
                Entity.customOptions = new MaterialOptionsData();
                foreach (var child in CustomOptions.GetEntityModels(true))
                    Entity.customOptions.Add(child);
            }

        }

        #endregion

        public override string ToString()
        {
            return this.DisplayText;
        }

        /// <summary>
        /// The default tolerance for all length, width and height comparisons, in the same units as
        /// the stored values.
        /// </summary>
        private const double DistanceTolerance = 1;

        public bool LengthEquals(double length, double tol = DistanceTolerance)
        {
            return Length.IsEq(length, tol);
        }
        public bool ActualLengthEquals(double length, double tol = DistanceTolerance)
        {
            return ActualLength.IsEq(length, tol);
        }
        public bool WidthEquals(double length, double tol = DistanceTolerance)
        {
            return Width.IsEq(length, tol);
        }
        public bool HeightEquals(double length, double tol = DistanceTolerance)
        {
            return Height.IsEq(length, tol);
        }
        /// <summary>
        /// Both range checks compare the evaluated value, Length.Result(0) or
        /// ActualLength.Result(0), against min and max with the tolerance.
        /// </summary>
        public bool IsLengthWithin(double min, double max, double tol = DistanceTolerance)
        {
            return this.Length.Result(0).IsWithin(min, max, tol);
        }
        public bool IsRealLengthWithin(double min, double max, double tol = DistanceTolerance)
        {
            return this.ActualLength.Result(0).IsWithin(min, max, tol);
        }
        public bool LengthEquals(double length, Math3D.IntervalD interval)
        {
            // The interval holds offsets from the target: length 1000 with an interval of -5 to
            // +10 checks that Length lies within 995 to 1010, using the default tolerance.
            return IsLengthWithin(length + interval.Min, length + interval.Max);
        }
        public bool RealLengthEquals(double length, Math3D.IntervalD interval)
        {
            return IsRealLengthWithin(length + interval.Min, length + interval.Max);
        }
        public bool LengthEquals(FxValue length, double tol = DistanceTolerance)
        {
            return Length.IsEq(length, tol);
        }
        public bool ActualLengthEquals(FxValue length, double tol = DistanceTolerance)
        {
            return ActualLength.IsEq(length, tol);
        }
        public bool WidthEquals(FxValue length, double tol = DistanceTolerance)
        {
            return Width.IsEq(length, tol);
        }
        public bool HeightEquals(FxValue length, double tol = DistanceTolerance)
        {
            return Height.IsEq(length, tol);
        }
        public bool LengthEquals(FxValue length, Math3D.IntervalD interval)
        {
            // The FxValue target is evaluated first, and the interval offsets are then added as in
            // the double overloads.
            return IsLengthWithin(length.Result(0) + interval.Min, length.Result(0) + interval.Max);
        }
        public bool ActualLengthEquals(FxValue length, Math3D.IntervalD interval)
        {
            return IsRealLengthWithin(length.Result(0) + interval.Min, length.Result(0) + interval.Max);
        }

        public bool PartNumberEquals(string partNo)
        {
            return PartNumber.IsEqual(partNo, true, true);
        }

        public double GetLengthDiffRatio(double length, Math3D.IntervalD interval = null)
        {
            // The difference is target minus the material's Length. With an interval of non-zero
            // length, the interval's ClosenessFactor scores it; otherwise the result is relative:
            // target 1000 and Length 950 give 50 / 1000 = 0.05. As double division, a target of 0
            // gives infinity, or NaN when the difference is also 0.
            var diff = length - this.Length.Result(0);
            if (interval != null && interval.Length != 0)
                return interval.ClosenessFactor(diff);
            else
                return Math3D.MathLib.Abs(diff) / length;
        }

        public double GetActualLengthDiffRatio(double length, Math3D.IntervalD interval)
        {
            // This works like GetLengthDiffRatio but uses ActualLength. A null interval is
            // accepted despite having no default and falls through to the relative ratio.
            var diff = length - this.ActualLength.Result(0);
            if (interval != null && interval.Length != 0)
                return interval.ClosenessFactor(diff);
            else
                return Math3D.MathLib.Abs(diff) / length;
        }

        public MaterialInfo ToMaterialInfo()
        {
            // The full info carries the id, weight and colour as an ARGB int; an unset
            // SupportedSystems becomes the default SystemTypes.
            return new MaterialInfo()
            {
                Id = Id,
                PartNo = PartNumber,
                Description = Description,
                Weight = Weight,
                Color = Color?.ToArgb(),
                MaterialGroup = MaterialGroup,
                System = SystemTypes,
            };
        }

        public MaterialInfo ToLiteMaterialInfo()
        {
            // The lite info leaves out Id, Weight and Color and keeps only the identifying and
            // grouping fields.
            return new MaterialInfo()
            {
                PartNo = PartNumber,
                Description = Description,
                MaterialGroup = MaterialGroup,
                System = SystemTypes,
            };
        }

        public bool IsWarningMaterial()
        {
            // Both the reserved warning part number and IsInternal are needed. IsInternal is
            // already true for the Warning group when no value is stored.
            return PartNumber == MaterialMaster.WarningPartNo && IsInternal.GetValueOrDefault();
        }

        public bool ContainsRefPartNumber(string partNo)
        {
            // Materials with no reference part numbers never match; otherwise the lookup is left
            // to HasString.
            if (CustomOptions.RefPartNo.IsNullOrEmpty())
                return false;
            return CustomOptions.RefPartNo.HasString(partNo, true, true);
        }

        private class MaterialValidator : FluentValidation.AbstractValidator<Material>
        {
            /// <summary>
            /// Constructors
            /// </summary>
            public MaterialValidator()
            {
                // Part number is required, with up to 20 characters; description may have up to
                // 100 and manufacturer up to 50. Length is required only when the group's name
                // contains "Plank"; an unset group gives an empty string, so the rule does not
                // apply.
                RuleFor(x => x.PartNumber).NotEmpty().MaximumLength(20);
                RuleFor(x => x.Description).MaximumLength(100);
                RuleFor(x => x.Manufacturer).MaximumLength(50);
                RuleFor(x => x.Length).Must(x => !x.IsNullOrEmpty()).When(x => x.MaterialGroup.ToString().HasString("Plank")).WithMessage("Length is required for this material");
            }
        }
    }
}
