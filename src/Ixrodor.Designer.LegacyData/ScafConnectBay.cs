/*
 * Marks a connector bay: the connector flag always reads true and the bracket flag always reads
 * false, and both setters ignore writes. The copy constructors hand the source to the ScafBay copy
 * logic.
 */
namespace Ixrodor.Designer.LegacyData
{
    using System.Runtime.Serialization;
    using Ixrodor.Designer.Core;
    using Ixrodor.Designer.LegacyData.Utils;
    using Ixrodor.Exchange.Core;

    [DataContract]
    public class ScafConnectBay : ScafBay
    {
        public ScafConnectBay()
        {
        }

        public ScafConnectBay(ScafBay other)
            : base(other)
        {
        }

        public ScafConnectBay(ScafConnectBay other)
            : base(other)
        {
        }


        public override bool IsConnectorBay
        {
            get => true;
            set
            {
                // do nothing
            }
        }

        public override bool IsBracketBay
        {
            get => false;
            set
            {
                // do nothing
            }
        }

        public eCornerDeckShape CornerDeckShape
        {
            // Reads None unless IsCornerDeck is true and the decking options hold a shape; the
            // setter stores the shape even when IsCornerDeck is false.
            get => this.IsCornerDeck ? this.Options?.DeckingOptions?.CornerDeckShape ?? eCornerDeckShape.None : eCornerDeckShape.None;
            set => this.Options.GetDeckingOptions().CornerDeckShape = value;
        }
    }
}
