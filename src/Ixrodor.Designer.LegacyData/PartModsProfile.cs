/*
 * Legacy option records for scaffold part modifications, pendant dimensions and element
 * positioning, read and written through DataContract serialization of their public
 * underscore-prefixed fields. A PartModsProfile names a package and holds a list of
 * ScafFeatureModsOptions, each pairing a feature type with _PartMod entries of part number,
 * description and quantity. PendantOptions wraps its five dimensions in pass-through properties
 * and can report whether all of them are set.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [Serializable]
    [DataContract]
    public class PartModsProfile : BaseOptions
    {
        [DataMember]
        public string _PackageName;
        [DataMember]
        public List<ScafFeatureModsOptions> _FeatureMods;

    }

    [DataContract]
    public class PendantOptions : BaseOptions
    {
        [DataMember]
        public double? _Spacing;
        [DataMember]
        public double? _Width;
        [DataMember]
        public double? _Distance;
        [DataMember]
        public double? _Depth;
        [DataMember]
        public double? _Height;

        public double? Height { get => _Height; set => _Height = value; }
        public double? Distance { get => _Distance; set => _Distance = value; }
        public double? Depth { get => _Depth; set => _Depth = value; }
        public double? Width { get => _Width; set => _Width = value; }
        public double? Spacing { get => _Spacing; set => _Spacing = value; }
        /// <summary>
        /// Returns false at the first of Height, Width, Depth, Distance or Spacing for which
        /// IsNullOrZero holds, so all five must pass; for example Spacing left null gives false
        /// even when the other four are set.
        /// </summary>
        public bool IsFullyDefined()
        {
            if (Height.IsNullOrZero())
                return false;
            if (Width.IsNullOrZero())
                return false;
            if (Depth.IsNullOrZero())
                return false;
            if (Distance.IsNullOrZero())
                return false;
            if (Spacing.IsNullOrZero())
                return false;
            return true;
        }

    }


    /// <summary>
    /// Every member is nullable, so each coordinate, order value and side or placement enum can be
    /// absent independently of the others.
    /// </summary>
    [DataContract]
    public class PositionOptions : BaseOptions
    {
        [DataMember]
        public double? _Rotation;

        [DataMember]
        public double? _X0;
        [DataMember]
        public double? _Y0;
        [DataMember]
        public double? _Z0;
        [DataMember]
        public double? _XOrder;
        [DataMember]
        public double? _YOrder;
        [DataMember]
        public double? _ZOrder;

        [DataMember]
        public double? _X1;
        [DataMember]
        public double? _Y1;
        [DataMember]
        public double? _Z1;

        [DataMember]
        public eContentAlignment? _Alignment;
        [DataMember]
        public Utils.ePlacement? _Placement;
        [DataMember]
        public Utils.eDirection? _Direction;
        [DataMember]
        public eSide? _PlanSide;
        [DataMember]
        public Utils.eUsedSide? _EndSide;


    }

    [Serializable]
    [DataContract]
    public class ScafFeatureModsOptions : BaseOptions
    {
        [DataMember]
        public Utils.eScafFeature? _FeautreType;
        [DataMember]
        public List<_PartMod> _Parts;

    }

    /// <summary>
    /// Carries [Serializable] but no [DataContract], unlike the other classes here, and holds its
    /// data in auto-properties rather than underscore fields.
    /// </summary>
    [Serializable]
    public class _PartMod
    {
        public string PartNo { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
    }
}
