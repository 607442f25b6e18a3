using Newtonsoft.Json;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// Four optional values (x, y, z, w); X, Y, Z and W read them with 0 for a missing one.
    /// </summary>
    public struct ValueSet4<T> where T : struct
    {
        /// <summary>
        /// All four values must be passed, unlike ValueSet3, where y and z can be left out.
        /// </summary>
        public ValueSet4(T? x, T? y, T? z, T? w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public T? x { get; set; }
        public T? y { get; set; }
        public T? z { get; set; }
        public T? w { get; set; }

        /// <summary>
        /// Json.NET stores only the nullable x, y, z and w; the upper-case readers are derived and
        /// skipped.
        /// </summary>
        [JsonIgnore] public T X => x.GetValueOrDefault();
        [JsonIgnore] public T Y => y.GetValueOrDefault();
        [JsonIgnore] public T Z => z.GetValueOrDefault();
        [JsonIgnore] public T W => w.GetValueOrDefault();
    }
}
