/*
 * Extends IEntityBase with a LiteDB ObjectId identity and a parent link.
 */
using LiteDB;
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Data.Entities
{
	public interface IDbEntityBase : IEntityBase
	{
		#region Public interface properties
		ObjectId id { get; set; }
		ObjectId parentId { get; set; }
		#endregion
	}
}
