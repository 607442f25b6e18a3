/*
 * Gives a page's size, margins and drawing scale factor; DrawingData uses it for the plan page.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class PageData : EntityBase
    {
        #region Public properties
        public double? scaleFactor { get; set; }
        public double? width { get; set; }
        public double? height { get; set; }
        public Thickness? margins { get; set; }
        #endregion
    }
}
