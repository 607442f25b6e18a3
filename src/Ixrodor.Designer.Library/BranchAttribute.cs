using System;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The branch (e.g. "Building/Wall") under which a class is listed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BranchAttribute : Attribute
    {
        /// <summary>
        /// The path is stored exactly as given; a null or empty path is not rejected here.
        /// </summary>
        public BranchAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
