/*
 * Records one document revision with its number, author, creation time and comments; DocumentData
 * keeps a list of these.
 */
using System;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class RevisionData : EntityBase
    {
        #region Public properties
        public string number { get; set; }
        public string author { get; set; }
        public DateTime? createTime { get; set; }
        public string comments { get; set; }
        #endregion
    }
}
