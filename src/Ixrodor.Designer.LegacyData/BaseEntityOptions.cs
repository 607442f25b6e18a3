/*
 * Holds the serialized option fields that placed entities share: a position transform, a group
 * tag, 3D visibility, work phase, lift node count, excluded unit types, and links to a plan shape
 * and a 3D entity. Each public DataMember field is wrapped by a pass-through property. Transform
 * is the exception: it creates its TransformOptions on first read. IsSkipped is another: it reads
 * and writes the Skip flag inside that transform.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ixrodor.Designer.LegacyData.Utils;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class BaseEntityOptions : BaseOptions
    {
        #region Fields
        [DataMember] public List<eScafUnitType> _XcludedUnits;
        [DataMember] public TransformOptions _Position;
        [DataMember] public string _GroupTag;
        [DataMember] public bool? _Invisible3D;
        [DataMember] public int? _WorkPhaseIndex;
        [DataMember] public int? _NumLiftNodes;
        [DataMember] public Guid? _PlanShapeId;
        [DataMember] public Guid? _3DEntityId;
        #endregion

        /// <summary>
        /// Drops the transform when its JSON is empty by nulling _Position. Because the Transform
        /// getter creates an instance, any later read of Transform brings back a fresh empty one.
        /// </summary>
        public virtual void RemoveEmptyOptions()
        {
            if (Transform != null && Transform.IsEmpty())
            {
                Transform = null;
            }
        }

        #region Properties
        public TransformOptions Transform
        {
            get => _Position ??= new TransformOptions();
            set => _Position = value;
        }

        public int? NumLiftNodes
        {
            get => _NumLiftNodes;
            set => _NumLiftNodes = value;
        }

        public int? WorkPhaseIndex
        {
            get => _WorkPhaseIndex;
            set => _WorkPhaseIndex = value;
        }

        public bool? Invisible3D
        {
            get => _Invisible3D;
            set => _Invisible3D = value;
        }

        /// <summary>
        /// Setting this creates the transform if none exists, since the write goes through the
        /// Transform getter.
        /// </summary>
        public virtual bool? IsSkipped
        {
            get => Transform?.Skip;
            set => Transform.Skip = value;
        }

        public string GroupTag
        {
            get => _GroupTag;
            set => _GroupTag = value;
        }

        public List<eScafUnitType> ExcludedScafUnits
        {
            get => _XcludedUnits;
            set => _XcludedUnits = value;
        }

        public Guid? PlanShapeId
        {
            get => _PlanShapeId;
            set => _PlanShapeId = value;
        }

        public Guid? Entity3dId
        {
            get => _3DEntityId;
            set => _3DEntityId = value;
        }
        #endregion
    }
}
