/*
 * Drawing record pointing at a Visio file by path, with its last write time, a drawing number, a
 * placement transform and plan page options.
 */
using System;
using LiteDB;

namespace Ixrodor.Designer.Data
{

    public class DrawingData : DbEntityBase,
        ITransformable, IOptionsEntityBase
    {
        public string visioFilePath { get; set; }
        public DateTime? lastWriteTime { get; set; }

        public string drawingNo { get; set; }
        public TransformData transform { get; set; }
        public PageOptionsData planPage { get; set; }
    }
}
