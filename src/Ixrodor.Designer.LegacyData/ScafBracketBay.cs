/*
 * Models a bracket bay hung off a parent bay, linked to it through the owning bay level; its side
 * relative to the parent sets the overhang, connected and side-bracket sides. Each brace and node
 * getter reads the Options object first, then the legacy db column, then a computed default. The
 * brace setters write only into Options, so a value set there hides the db column from then on.
 */
namespace Ixrodor.Designer.LegacyData
{
    using System.Runtime.Serialization;
    using Ixrodor.Designer.Core;
    using Ixrodor.Designer.LegacyData.Utils;
    using Ixrodor.Exchange.Core;

    [DataContract]
    public class ScafBracketBay : ScafBay
    {

        /// <summary>
        /// Legacy fallback, read only when the side options hold no base node offset.
        /// </summary>
        [DataMember]
        public int? dbAttachedNodeIndex { get; set; }

        /// <summary>
        /// Legacy bottom brace columns; each is read only when the matching support brace option is
        /// null.
        /// </summary>
        [DataMember]
        public int? dbSupportBraceType { get; set; }

        [DataMember]
        public int? dbSupportBraceNumNodes { get; set; }

        [DataMember]
        public int? dbSupportBraceDirection { get; set; }

        /// <summary>
        /// Legacy top brace columns, read the same way against the top support brace options.
        /// </summary>
        [DataMember]
        public int? dbTopSupportBraceType { get; set; }

        [DataMember]
        public int? dbTopSupportBraceNumNodes { get; set; }

        [DataMember]
        public int? dbTopSupportBraceDirection { get; set; }

        public ScafBayLevel OwnerBayLevel { get => ParentElement as ScafBayLevel; set => ParentElement = value; }

        public ScafBay ParentBay => this.OwnerBayLevel?.OwnerBay;

        public int AttachedNodeIndex
        {
            get => this.Options?.SideOptions?.BaseNodeOffset ?? this.dbAttachedNodeIndex ?? 0;
            set => this.Options.SideOptions.BaseNodeOffset = value;
        }

        public eBraceType BottomSupportBraceType
        {
            // With no option or db value, HakiSouth gives TubeClamp and any other system, None
            // included when there is no model, gives DoubleFixed.
            get => this.Options?.SupportBraceOptions?.BraceType ?? ((eBraceType?)this.dbSupportBraceType ?? (this.ScafSysId == eScafSystemID.HakiSouth ? eBraceType.TubeClamp : eBraceType.DoubleFixed));
            set => this.Options.GetSupportBraceOptions().BraceType = value;
        }

        public int BottomSupportBraceNumNodes
        {
            get => this.Options?.SupportBraceOptions?.NumNodesHigh ?? this.dbSupportBraceNumNodes ?? this.NumLevelNodes;
            set => this.Options.GetSupportBraceOptions().NumNodesHigh = value;
        }

        public eDiagonalDirection BottomSupportBraceDirection
        {
            // The default follows the overhang side: Left gives Forward, and any other side, None
            // included, gives Backward.
            get => this.Options?.SupportBraceOptions?.BraceDirection 
                       ?? ((eDiagonalDirection?)this.dbSupportBraceDirection ?? (this.OverHangSide == eSide.Left ? eDiagonalDirection.Forward : eDiagonalDirection.Backward));
            set => this.Options.GetSupportBraceOptions().BraceDirection = value;
        }

        public eBraceType TopSupportBraceType
        {
            // Unlike the bottom brace, an unset top brace defaults to None.
            get => this.Options?.TopSupportBraceOptions?.BraceType ?? (eBraceType?)this.dbTopSupportBraceType ?? eBraceType.None;
            set => this.Options.GetTopSupportBraceOptions().BraceType = value;
        }

        public int TopSupportBraceNumNodes
        {
            get => this.Options?.TopSupportBraceOptions?.NumNodesHigh ?? this.dbTopSupportBraceNumNodes ?? this.NumLevelNodes;
            set => this.Options.GetTopSupportBraceOptions().NumNodesHigh = value;
        }

        public eDiagonalDirection TopSupportBraceDirection
        {
            get => this.Options?.TopSupportBraceOptions?.BraceDirection
                       ?? ((eDiagonalDirection?)this.dbTopSupportBraceDirection ?? (this.OverHangSide == eSide.Left ? eDiagonalDirection.Forward : eDiagonalDirection.Backward));
            set => this.Options.GetTopSupportBraceOptions().BraceDirection = value;
        }

        public override eSide BaseJackSides
        {
            // Always reads None; the setter still stores into the base, but this getter never
            // reads that value back.
            get => eSide.None;
            set => base.BaseJackSides = value;
        }

        public override bool IsBracketBay
        {
            get => true;
            set => base.IsBracketBay = value;
        }

        public eSide ConnectedSide => this.ParentSide.OppositeSide();

        /// <summary>
        /// The two adjacent sides are combined with bitwise OR into one eSide value.
        /// </summary>
        public eSide SideBracketSides => this.ParentSide.PrevSide() | this.ParentSide.NextSide();

        public eSide OverHangSide => this.ParentSide;

        public override bool IsCantileverBay => false;

        public override eSide WorkingSides
        {
            // Uses the owner bay's working sides only when that bay belongs to a structure.
            get => this.OwnerBayLevel?.OwnerBay?.ParentStructure != null ? this.OwnerBayLevel.OwnerBay.WorkingSides : base.WorkingSides;
        }
    }
}
