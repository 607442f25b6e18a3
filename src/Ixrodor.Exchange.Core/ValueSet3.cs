using Newtonsoft.Json;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// Three optional values (x, y, z); X, Y and Z read them with 0 for a missing one.
    /// </summary>
    public struct ValueSet3<T> where T : struct
    {
        /// <summary>
        /// Only x is required; y and z default to null.
        /// </summary>
        public ValueSet3(T? x, T? y = null, T? z = null)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public T? x { get; set; }
        public T? y { get; set; }
        public T? z { get; set; }

        /// <summary>
        /// Json.NET stores only the nullable x, y and z; the upper-case readers are derived and
        /// skipped.
        /// </summary>
        [JsonIgnore] public T X => x.GetValueOrDefault();
        [JsonIgnore] public T Y => y.GetValueOrDefault();
        [JsonIgnore] public T Z => z.GetValueOrDefault();

        public ValueSet3<T> WithZ(T? z) => new ValueSet3<T>(x, y, z);
    }
}
