/*
 * Holds the serializable settings of one scaffold system: description and manufacturer text, node
 * count and spacing values, default sizes, base jack and sill-board values, plank edge offsets and
 * distances, and two angle settings. Unlike the other option classes it has no properties, so code
 * reads and writes these [DataMember] fields directly, and any of them may be null when unset.
 */
using Ixrodor.Designer.Core;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class SystemOptions : BaseOptions
    {
         [DataMember] public eScafSystemID? _SystemID;
         [DataMember] public string _Description;
         [DataMember] public string _Manufacturer;
         [DataMember] public int?    _NumLevelNodes;
         [DataMember] public bool?   _HasBaseCollar;
         [DataMember] public double? _NodeSpacing;
         [DataMember] public double? _BottomNodeOffset;
         [DataMember] public double? _TopNodeOffset;
         [DataMember] public double? _PinExtension;
         [DataMember] public double? _DefaultTBSize;
         [DataMember] public double? _DefaultLRSize;
         [DataMember] public double? _DefaultBracketSize;
         [DataMember] public double? _NodeDia;
         [DataMember] public double? _NodeThickness;
         [DataMember] public bool?   _IsDoubleNode;
         [DataMember] public double? _DblNodeDist;
         [DataMember] public double? _LedgerEndOffset;
         [DataMember] public double? _BaseJackHeight;
         [DataMember] public int?    _NumSillBoards;
         /// <summary>
         /// The plank edge values are separate fields, some named Offset and some Dist; none falls
         /// back to another.
         /// </summary>
         [DataMember] public double? _PlankEdgeOffset_Wood;
         [DataMember] public double? _PlankEdgeOffset_Steel;
         [DataMember] public double? _PlankEdgeDist_Alum;
         [DataMember] public double? _PlankEdgeDist_AlumDeck;
         [DataMember] public double? _PlankEdgeDist_PlyDeck;
         [DataMember] public double? _LedgersInsideAngle_Deg;
         [DataMember] public double? _RingMidTolerance_Deg;
    }
}
