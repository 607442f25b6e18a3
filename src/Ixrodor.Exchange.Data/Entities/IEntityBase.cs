/*
 * Declares cloning and serialization to BSON, two JSON forms and bytes for entities, plus a
 * transform contract of optional position, direction, rotation, scale, order and layout values.
 */
using Ixrodor.Exchange.Core;
using LiteDB;
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Data.Entities
{
    public interface IEntityBase
    {
        #region Public interface methods
        object Clone();
        BsonValue ToBson();
        string ToLiteJson();
        string ToJson();
        byte[] ToBinary();
        #endregion
    }
	
	public interface ITransformData
	{
		#region Public interface properties
		ValueSet3<double>? position { get; set; }
		ValueSet3<double>? direction { get; set; }
		ValueSet3<double>? rotation { get; set; }
		ValueSet3<double>? scale { get; set; }
		ValueSet3<double>? order { get; set; }
		TransformLayout? layout { get; set; }
		#endregion
	}
}
