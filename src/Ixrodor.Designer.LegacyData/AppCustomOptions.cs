/*
 * Plain serializable record of one option: name, value, kind, description.
 */
using System;

namespace Ixrodor.Designer.LegacyData
{
    [Serializable]
    public class CustomOption
    {
        public string name;
        public object value;
        public eValueKind? valueKind;
        public string descr;
    }

  
}
