/*
 * Describes a source drawing: its file, number, modification time, placement transform, unit
 * system and the plan page layout given by PageData.
 */
using System;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class DrawingData : EntityBase
    {
        #region Public properties
        public string fileName { get; set; }
        public string description { get; set; }
        public string number { get; set; }
        public DateTime? lastModified { get; set; }
        public TransformData transform { get; set; }
        public UnitSystem? units { get; set; }
        public PageData planPage { get; set; }
        #endregion
    }
}
