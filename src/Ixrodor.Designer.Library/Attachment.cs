/*
 * Wraps a stored AttachmentData record as an editable model whose properties live in the base
 * class value store, and manages the file payload kept under the attachment's storage key.
 * MapFromEntity fills the properties from the record and MapToEntity writes them back, with the
 * colour kept as an ARGB integer, the transform as a child entity and custom options as a list of
 * child records. BasePoint, Rotation, ScaleFactor and the Show properties are simpler views over
 * Transform and Visibility. The upload, download and delete methods each open a repository from
 * DbContextManager.Default for a single call and address the file by StorageId, or by FileName
 * when StorageId is null.
 */
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;

namespace Ixrodor.Designer.Library
{
    public class Attachment : DbEntityModel<Attachment, AttachmentData>
    {
        public Attachment() { }
        /// <summary>
        /// Builds the model around an existing record; the other protected constructor starts from
        /// another Attachment, both through the base class.
        /// </summary>
        protected Attachment(AttachmentData entity) : base(entity) { }
        protected Attachment(Attachment other) : base(other) { }

        /// <summary>
        /// Gives every instance an empty CustomOptions list, so MapFromEntity and MapToEntity can
        /// use it without a null check.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (this.SuppressEvents())
            {
                CustomOptions = new CustomPropertyList();
            }
        }
        public bool? Active { get { return GetValue<bool?>(); } set { SetValue(value); } }

        public string GroupTag { get { return GetValue<string>(); } set { SetValue(value); } }
        public HideFlags? Visibility { get { return GetValue<HideFlags?>(); } set { SetValue(value); } }
        public double? WorkPhase { get { return GetValue<double?>(); } set { SetValue(value); } }
        public string LayerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanShapeId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string View3dEntityId { get { return GetValue<string>(); } set { SetValue(value); } }

        public long? FileSize { get { return GetValue<long?>(); } set { SetValue(value); } }
        public string FileName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StorageId { get { return GetValue<string>(); } set { SetValue(value); } }
        public AttachmentType? FileType { get { return GetValue<AttachmentType?>(); } set { SetValue(value); } }
        public Plan2dImageType? Plan2dImageType { get { return GetValue<Plan2dImageType?>(); } set { SetValue(value); } }
        public string SourceFileName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Units { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool? ExportToCAD { get { return GetValue<bool?>(); } set { SetValue(value); } }
        public bool? ExportToViewer { get { return GetValue<bool?>(); } set { SetValue(value); } }
        public Color? DisplayColor { get { return GetValue<Color?>(); } set { SetValue(value); } }

        public Transform Transform { get => GetValue<Transform>(); set => SetChildValue(value); }
        public CustomPropertyList CustomOptions { get => GetValue<CustomPropertyList>(); set => SetChildValue(value); }

        public override void MapFromEntity(AttachmentData entity)
        {
            Id = entity.id;
            ParentId = entity.parentId;
            // A record with no stored flag counts as active: null gives true, false gives false,
            // true gives true.
            this.Active = (entity.active == null ) || (entity.active ?? false);
            this.Visibility = entity.visibility;
            this.Plan2dImageType = entity.plan2dImageType;
            this.GroupTag = entity.groupTag;
            this.PlanShapeId = entity.planShapeId;
            this.View3dEntityId = entity.view3dEntityId;
            this.LayerName = entity.layerName;
            this.FileName = entity.fileName;
            this.SourceFileName = entity.sourceFileName;
            this.Description = entity.description;
            this.StorageId = entity.storageId;
            this.FileType = entity.fileType;
            this.FileSize = entity.fileSize;
            this.ExportToCAD = entity.exportToCAD;
            this.ExportToViewer = entity.exportToViewer;
            this.Units = entity.units;
            // The record keeps the colour as a packed ARGB int; a missing value stays null rather
            // than becoming a transparent colour.
            this.DisplayColor = entity.displayColor is null ? default(Color?) : Color.FromArgb(entity.displayColor.Value);
            this.Transform = Transform.CreateFrom(entity.transform);
            // Cleared before refilling so mapping a second record into the same model does not
            // keep options from the first.
            CustomOptions.Items.Clear();
            if (!entity.customOptions.IsNullOrEmpty())
            {
                foreach (var coi in entity.customOptions)
                {
                    CustomOptions.AddItem(CustomProperty.CreateFrom(coi));
                }
            }
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();
            // Child entities are refreshed first so GetEntityModels below returns their current
            // values.
            CustomOptions.MapToChildEntities();
            Entity.active = this.Active;
            Entity.parentId = this.ParentId;
            Entity.active = this.Active;
            Entity.visibility = Visibility;
            Entity.plan2dImageType = this.Plan2dImageType;
            Entity.groupTag = this.GroupTag;
            Entity.planShapeId = this.PlanShapeId;
            Entity.view3dEntityId = this.View3dEntityId;
            Entity.layerName = this.LayerName;
            Entity.fileName = FileName;
            Entity.description = Description;
            Entity.storageId = StorageId;
            Entity.fileSize = this.FileSize;
            Entity.fileType = FileType;
            Entity.sourceFileName = SourceFileName;
            Entity.exportToCAD = ExportToCAD;
            Entity.exportToViewer = ExportToViewer;
            Entity.units = Units;
            // A null DisplayColor is stored as null, which MapFromEntity reads back as null.
            Entity.displayColor = DisplayColor?.ToArgb();

            // The transform is written only when one is set; otherwise entity.transform keeps its
            // previous value.
            if (this.GetProperty( () => this.Transform) != null)
            {
                Entity.transform = Transform.MapAndGetEntity();
            }

            // An empty option list is stored as null, which MapFromEntity treats the same as an
            // empty list.
            if (CustomOptions.Items.IsNullOrEmpty())
            {
                Entity.customOptions = null;
            }
            else
            {
                Entity.customOptions = new CustomPropertyDataList();
                foreach (CustomPropertyData coi in CustomOptions.GetEntityModels())
                {
                    Entity.customOptions.Add(coi);
                }
            }

        }

        /// <summary>
        /// Reads fall back to the origin when there is no Transform; writes go through
        /// GetTransform, which creates one on demand.
        /// </summary>
        public Vector3 BasePoint { get => this.Transform?.Position ?? Vector3.Zero; set => GetTransform().Position = value; }
        /// <summary>
        /// Only the Z rotation is exposed, defaulting to 0; the setter changes Z through
        /// GetRotation().SetZ on a Transform created if absent.
        /// </summary>
        public double Rotation { get => this.Transform?.Rotation?.Z ?? 0; set => GetTransform().Rotation = GetTransform().GetRotation().SetZ(value); }
        /// <summary>
        /// The X scale is read as the attachment's scale factor, defaulting to 1.0; the setter
        /// changes only X through SetX.
        /// </summary>
        public double ScaleFactor { get => this.Transform?.Scale?.X ?? 1.0; set => GetTransform().Scale= GetTransform().GetScale().SetX(value); }
        public bool IsEyeModel => this.FileType== AttachmentType.EyeModel;

        /// <summary>
        /// Creates and stores a new Transform on first use, so later calls return the same
        /// instance.
        /// </summary>
        public Transform GetTransform()
        {
            return this.Transform ?? (this.Transform = new Transform());
        }


        //visibility options
        public bool ShowInConceptualView { get => Visibility is null ? true : !Visibility.Value.HasFlag(HideFlags.HideConceptual); set => Visibility = value ? Visibility.GetValueOrDefault().RemoveFlag(HideFlags.HideConceptual) : Visibility.GetValueOrDefault().AddFlag(HideFlags.HideConceptual); }
        /// <summary>
        /// As with the conceptual view flag, a null Visibility means shown; the setter starts from
        /// the default HideFlags value when Visibility is null, so any assignment leaves Visibility
        /// non-null.
        /// </summary>
        public bool ShowInAssemblyView { get => Visibility is null ? true : !Visibility.Value.HasFlag(HideFlags.HideAssembly); set => Visibility = value ? Visibility.GetValueOrDefault().RemoveFlag(HideFlags.HideAssembly) : Visibility.GetValueOrDefault().AddFlag(HideFlags.HideAssembly); }

        /// <summary>
        /// Stores the file at filePath under StorageId, or under FileName when StorageId is null.
        /// </summary>
        public void UploadFile(string filePath)
        {
            using (var dbReadWrite = DbContextManager.Default.GetRepository())
            {
                dbReadWrite.UploadFile(StorageId ?? FileName, filePath);
            }
        }

        public void UploadFile(Stream stream)
        {
            using (var dbReadWrite = DbContextManager.Default.GetRepository())
            {
                // Rewinds the stream so the whole content is uploaded even if it was just written
                // or read.
                stream.Position = 0;

                dbReadWrite.UploadFile(StorageId ?? FileName, FileName, stream);
            }
        }

        /// <summary>
        /// Returns false when there is no key or no stored file; otherwise saves with overwrite
        /// enabled and reports whether the file now exists on disk.
        /// </summary>
        public bool DownloadFile(string filePath)
        {
            if (StorageId.IsNullOrEmpty() && FileName.IsNullOrEmpty())
            {
                return false;
            }

            using (var dbReadOnly = DbContextManager.Default.GetRepository())
            {
                var file = dbReadOnly.GetFile(StorageId ?? FileName);
                if (file != null)
                {
                    file.SaveAs(filePath, true);
                    return System.IO.File.Exists(filePath);
                }
            }

            return false;
        }

        public bool DownloadTo(Stream stream)
        {
            if (StorageId.IsNullOrEmpty() && FileName.IsNullOrEmpty())
            {
                return false;
            }

            using (var dbReadOnly = DbContextManager.Default.GetRepository())
            {
                var file = dbReadOnly.GetFile(StorageId ?? FileName);
                if (file != null)
                {
                    // The target is rewound so the copy starts at its beginning; true means a
                    // stored file was found and copied.
                    stream.Position = 0;
                    file.CopyTo(stream);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when neither StorageId nor FileName is set, else the repository's result
        /// for deleting the stored file.
        /// </summary>
        public bool DeleteFile()
        {
            if (StorageId.IsNullOrEmpty() && FileName.IsNullOrEmpty())
            {
                return false;
            }

            using (var dbReadOnly = DbContextManager.Default.GetRepository())
            {
                return dbReadOnly.DeleteFile(StorageId ?? FileName);
            }
        }
    }
}
