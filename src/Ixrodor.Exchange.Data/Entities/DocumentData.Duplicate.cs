/*
 * Stored entity for the "Documents" collection; DbRepository.RootDocument returns the first
 * record.
 */
using System;

using LiteDB;

namespace Ixrodor.Exchange.Data.Entities
{
    public class DocumentData : DbEntityBase
    {
        public String context { get; set; }

        public ObjectId? data { get; set; }
    }
}
