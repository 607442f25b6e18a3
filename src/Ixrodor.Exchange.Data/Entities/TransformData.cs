/*
 * Implements ITransformData as a storable entity whose position, direction, rotation, scale, order
 * and layout are each optional; DrawingData holds one as its placement.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class TransformData : EntityBase, ITransformData
    {
        /// <summary>
        /// The parameterless constructor leaves every value null.
        /// </summary>
        public TransformData() { }

        #region Public properties
        public ValueSet3<double>? position { get; set; }
        public ValueSet3<double>? direction { get; set; }
        public ValueSet3<double>? rotation { get; set; }
        public ValueSet3<double>? scale { get; set; }
        public ValueSet3<double>? order { get; set; }
        public TransformLayout? layout { get; set; }
        #endregion
    }
}
