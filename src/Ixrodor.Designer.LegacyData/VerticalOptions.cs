/*
 * Stores settings for a vertical member of a legacy design, each as a nullable serialized field
 * that can be inherited from a list of parent VerticalOptions. Almost every getter returns the
 * local field when it is set and otherwise asks GetFirst for a parent whose same property is
 * non-null. Because that parent property is itself inherited, lookup walks up whole parent chains.
 * Setters write only the local field, so assigning null lets inheritance show through again. Node
 * values live in a nested NodeOptions object, and rotations live in the base class's Transform.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData {
    [DataContract]
    public class VerticalOptions : BaseEntityOptions {
        [DataMember]
        public bool? _HasBaseJack;
        [DataMember]
        public double? _HeaderJackHeight;
        [DataMember]
        public double? _BaseJackHeight;
        [DataMember]
        public bool? _UseBaseCollar;
        [DataMember]
        public int? _NumSillBoards;
        [DataMember]
        public eHeaderType? _HeaderType;
        [DataMember]
        public eJackType? _BaseJackType;

        [DataMember]
        public double? _TopSlope;
        [DataMember]
        public double? _BottomSlope;

        [DataMember]
        public int? _BaseNodeOffset;
        [DataMember]
        public int? _TopNodeOffset;

        //Bay Deck Options
        [DataMember]
        public double? _CasterSize;
        [DataMember]
        public bool? _UseDeckAdapter;
        [DataMember]
        public bool? _SpigotLessTop;
        [DataMember]
        public double? _StarterMatSize;
        [DataMember]
        public double? _DefaultMatSize;

        [DataMember]
        public double? _PinHeight;


        [DataMember]
        public NodeOptions _NodeOptions;

        [DataMember]
        public int? _BayNodes;

        /// <summary>
        /// The order of this list decides which parent GetFirst finds. It carries no DataMember
        /// attribute, so it is not part of the serialized contract and stays empty after loading
        /// until parents are added again.
        /// </summary>
        private List<VerticalOptions> parentOptions;

        //Base Options


        public eJackType? BaseJackType { get => _BaseJackType; set => _BaseJackType = value; }

        //Header Options

        public eHeaderType? HeaderType { get => _HeaderType ?? parentOptions?.GetFirst(x => x.HeaderType != null)?.HeaderType; set => _HeaderType = value; }

        public int? NumSillBoards { get => _NumSillBoards ?? parentOptions?.GetFirst(x => x.NumSillBoards != null)?.NumSillBoards; set => _NumSillBoards = value; }

        //All Options
        public bool? HasBaseJack { get => _HasBaseJack ?? parentOptions?.GetFirst(x => x.HasBaseJack != null)?.HasBaseJack; set => _HasBaseJack = value; }

        public bool? UseBaseCollar { get => _UseBaseCollar ?? parentOptions?.GetFirst(x => x.UseBaseCollar != null)?.UseBaseCollar; set => _UseBaseCollar = value; }



        public double? BaseJackHeight {
            get => _BaseJackHeight ?? parentOptions?.GetFirst(x => x.BaseJackHeight != null)?.BaseJackHeight;
            set => _BaseJackHeight = value;
        }

        /// <summary>
        /// Stored and serialized as _HeaderJackHeight, while the property is named TopJackHeight.
        /// </summary>
        public double? TopJackHeight {
            get => _HeaderJackHeight ?? parentOptions?.GetFirst(x => x.TopJackHeight != null)?.TopJackHeight;
            set => _HeaderJackHeight = value;
        }
        public double? TopSlope {
            get => _TopSlope ?? parentOptions?.GetFirst(x => x.TopSlope != null)?.TopSlope;
            set => _TopSlope = value;
        }

        public double? BottomSlope {
            get => _BottomSlope ?? parentOptions?.GetFirst(x => x.BottomSlope != null)?.BottomSlope;
            set => _BottomSlope = value;
        }

        public int? BaseNodeOffset {
            get => _BaseNodeOffset ?? parentOptions?.GetFirst(x => x.BaseNodeOffset != null)?.BaseNodeOffset;
            set => _BaseNodeOffset = value;
        }

        public int? TopNodeOffset {
            get => _TopNodeOffset ?? parentOptions?.GetFirst(x => x.TopNodeOffset != null)?.TopNodeOffset;
            set => _TopNodeOffset = value;
        }

        public double? CasterSize {
            get => _CasterSize ?? parentOptions?.GetFirst(x => x.CasterSize != null)?.CasterSize;
            set => _CasterSize = value;
        }

        public bool? UseDeckAdapter {
            get => _UseDeckAdapter ?? parentOptions?.GetFirst(x => x.UseDeckAdapter != null)?.UseDeckAdapter;
            set => _UseDeckAdapter = value;
        }

        /// <summary>
        /// Backed by _SpigotLessTop; the same name mismatch applies to PinExtension, which is
        /// stored in _PinHeight.
        /// </summary>
        public bool? SpigotLessVerticalAtTop {
            get => _SpigotLessTop ?? parentOptions?.GetFirst(x => x.SpigotLessVerticalAtTop != null)?.SpigotLessVerticalAtTop;
            set => _SpigotLessTop = value;
        }

        public double? StarterMatSize {
            get => _StarterMatSize ?? parentOptions?.GetFirst(x => x.StarterMatSize != null)?.StarterMatSize;
            set => _StarterMatSize = value;
        }

        public double? DefaultMatSize {
            get => _DefaultMatSize ?? parentOptions?.GetFirst(x => x.DefaultMatSize != null)?.DefaultMatSize;
            set => _DefaultMatSize = value;
        }


        public double? PinExtension {
            get => _PinHeight ?? parentOptions?.GetFirst(x => x.PinExtension != null)?.PinExtension;
            set => _PinHeight = value;
        }

        /// <summary>
        /// Inherited as a whole object: with no local value, the parent's own NodeOptions instance
        /// is returned, so changes made through this getter alter that parent.
        /// </summary>
        public NodeOptions NodeOptions { get => _NodeOptions ?? parentOptions?.GetFirst(x => x.NodeOptions != null)?.NodeOptions; set => _NodeOptions = value; }

        /// <summary>
        /// Rotation, TopRotation and BaseRotation map to the z, y and x components of the Transform
        /// rotation vector and are never looked up in parents.
        /// </summary>
        public double? Rotation { get => Transform.Rotation; set => Transform.Rotation = value; }

        /// <summary>
        /// Setting creates the rotation vector through GetRotations3D when it is missing.
        /// </summary>
        public double? TopRotation { get => Transform?.Rotations3D?.y; set => Transform.GetRotations3D().y = value; }

        public double? BaseRotation { get => Transform?.Rotations3D?.x; set => Transform.GetRotations3D().x = value; }

        /// <summary>
        /// Lookup order is the local value from the base class, then a parent whose Transform has
        /// an explicit Skip, then a parent with any non-null IsSkipped. Each parent applies the
        /// same chain, so a skip set high in the hierarchy reaches its descendants.
        /// </summary>
        public override bool? IsSkipped { get => base.IsSkipped ?? parentOptions?.GetFirst(x => x?.Transform?.Skip != null)?.IsSkipped ?? parentOptions?.GetFirst(x => x.IsSkipped != null)?.IsSkipped; set => base.IsSkipped = value; }

        public int? TotalBayNodes { get => _BayNodes ?? parentOptions?.GetFirst(x => x.TotalBayNodes != null)?.TotalBayNodes; set => _BayNodes = value; }


        /// <summary>
        /// Resolves from the effective NodeOptions, local or inherited, then from a parent's
        /// HideNodes, and finally from this element's own IsSkipped. A skipped vertical therefore
        /// hides its nodes unless node options state otherwise.
        /// </summary>
        public bool? HideNodes {
            get => NodeOptions?.IsSkipped ?? parentOptions?.GetFirst(x => x.HideNodes != null)?.HideNodes ?? IsSkipped;
            set => GetNodeOptions().IsSkipped = value;
        }

        /// <summary>
        /// Setting any node value creates a local NodeOptions via GetNodeOptions. From then on the
        /// NodeOptions getter returns that local object, so node fields left unset locally stop
        /// coming from a parent's object and fall back through each getter's own parent lookup
        /// instead.
        /// </summary>
        public eNodeType? NodeType {
            get => NodeOptions?.NodeType ?? parentOptions?.GetFirst(x => x.NodeType != null)?.NodeType;
            set => GetNodeOptions().NodeType = value;
        }

        public double? NodeSpacing {
            get => NodeOptions?.NodeSpacing ?? parentOptions?.GetFirst(x => x.NodeSpacing != null)?.NodeSpacing;
            set => GetNodeOptions().NodeSpacing = value;
        }


        public double? TopNodeDist {
            get => NodeOptions?.TopNodeDist ?? parentOptions?.GetFirst(x => x.TopNodeDist != null)?.TopNodeDist;
            set => GetNodeOptions().TopNodeDist = value;
        }



        public double? BottomNodeDist {
            get => NodeOptions?.BottomNodeDist ?? parentOptions?.GetFirst(x => x.BottomNodeDist != null)?.BottomNodeDist;
            set => GetNodeOptions().BottomNodeDist = value;
        }

        /// <summary>
        /// Assigning replaces the list reference, so later AddParentOptions calls modify the list
        /// the caller passed in.
        /// </summary>
        public List<VerticalOptions> ParentOptions { get => parentOptions; set => parentOptions = value; }



        /// <summary>
        /// Creates and stores an empty NodeOptions on first use so setters can write into it; it
        /// never returns an inherited object.
        /// </summary>
        private NodeOptions GetNodeOptions() {
            return _NodeOptions ?? (_NodeOptions = new NodeOptions());
        }



        /// <summary>
        /// Creates the list on first use. A null index appends; otherwise the parent is inserted at
        /// that position and later parents shift back, so with parents [A, B], index 0 gives [N, A,
        /// B]. List.Insert throws when the index is below zero or above the count.
        /// </summary>
        public void AddParentOptions(VerticalOptions parent, int? index = null) {
            if (parentOptions == null) {
                parentOptions = new List<VerticalOptions>();
            }
            if (index == null) {
                parentOptions.Add(parent);
            } else {
                parentOptions.Insert((int)index, parent);
            }
        }
    }
}
