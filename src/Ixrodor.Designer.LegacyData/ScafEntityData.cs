/*
 * Holds one legacy entity as a flat list of named properties and turns it back into a typed entity
 * object. Well-known entries such as the ID, parent ID, type name and XML or JSON payload are read
 * and written through typed wrappers. Each wrapper goes through the same lookup and replace
 * helpers on the shared list. The payload can be queried for single values or deserialized as a
 * whole. Whenever XmlData is non-empty it takes precedence over JsonData.
 */
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    //These are just a container for the xml based data.  There is an assumption in the app that the xml data will be of format:
    // Type (resource name) -> List<ScafProperty{string Name, object value}> Properties
    // ID, Name, XmlData, MaterialData, JsonData are special and are called out specifically.
    // This is then inflated to an actual class using code, and the values copied.

    [Serializable]
    [DataContract]
    [XmlRoot("Property")]
    public struct ScafProperty
    {
        /// <summary>
        /// Chaining to this() zero-initialises the struct so its auto-properties can be assigned in
        /// the constructor body.
        /// </summary>
        public ScafProperty(string name, object value)
            : this()
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        [XmlAttribute]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }

        public override string ToString()
        {
            // The doubled braces print literal braces, so a property named Width holding 2.5 shows
            // as {Width, 2.5}.
            return $"{{{Name}, {Value}}}";
        }
    }

    [Serializable]
    [DataContract(Name = "Entity")]
    [XmlRoot("Entity")]
    public class ScafEntityData
    {
        /// <summary>
        /// This returns the backing list itself, so edits made through it change the entity
        /// directly. Assigning it swaps the list without checking for duplicate names.
        /// </summary>
        [DataMember(Name = "Properties")]
        [XmlElement("Property")]
        public List<ScafProperty> Properties
        {
            get => _Properties;
            set => _Properties = value;
        }

        public object this[string propertyName]
        {
            // The first entry with a matching name wins. A missing name reads as null, and writing
            // adds or replaces the entry through SetValue.
            get => ContainsKey(propertyName) ? _Properties.FirstOrDefault(x => x.Name == propertyName).Value : null;
            set => SetValue(propertyName, value);
        }

        [XmlIgnore]
        public string XmlData
        {
            get => GetValue(eScafProperty.__EntityXmlData)?.ToString();
            set => SetValue(eScafProperty.__EntityXmlData, value);
        }

        [XmlIgnore]
        public string JsonData
        {
            get => GetValue(eScafProperty.__JsonData)?.ToString();
            set => SetValue(eScafProperty.__JsonData, value);
        }

        [XmlIgnore]
        public Guid? ID
        {
            get
            {
                // The stored value is parsed from its string form, so both a boxed Guid and its
                // text form read back as the same ID. A value that does not parse yields null, as
                // an absent one does.
                var result = Guid.Empty;
                var data = GetValue(eScafProperty.__ID);
                if (data == null) return null;
                if (Guid.TryParse(data.ToString(), out result))
                    return result;
                return null;
            }
            set => SetValue(eScafProperty.__ID, value);
        }

        [XmlIgnore]
        public Guid? ParentID
        {
            get
            {
                var result = Guid.Empty;
                var data = GetValue(eScafProperty.__ParentID);
                if (data == null) return null;
                if (Guid.TryParse(data.ToString(), out result))
                    return result;
                return null;
            }
            set => SetValue(eScafProperty.__ParentID, value);
        }

        [XmlIgnore]
        public string TypeName
        {
            // The cast requires the stored value to be a string or null; any other type throws
            // InvalidCastException.
            get => (string)GetValue(eScafProperty.__TypeName);
            set => SetValue(eScafProperty.__TypeName, value);
        }

        [XmlIgnore]
        public string TypeFullName => $"Ixrodor.ScaffoldDesigner.Data.ScafEntities.{TypeName}";

        [XmlIgnore]
        public string BaseTypeName
        {
            get => (string)GetValue(eScafProperty.__BaseTypeName);
            set => SetValue(eScafProperty.__BaseTypeName, value);
        }

        [XmlIgnore]
        public string BaseTypeFullName => $"Ixrodor.ScaffoldDesigner.Data.ScafEntities.{BaseTypeName}";

        [XmlIgnore]
        public string MaterialData
        {
            get => (string)GetValue(eScafProperty.__MaterialData);
            set => SetValue(eScafProperty.__MaterialData, value);
        }

        [XmlIgnore]
        public List<string> Keys => _Properties.Select(x => x.Name).ToList();

        [XmlIgnore] public ScafEntityData Parent { get; set; }

        [XmlIgnore] public List<ScafEntityData> Children { get; set; }

        private List<ScafProperty> _Properties = new List<ScafProperty>();

        public T GetValue<T>(string propertyName)
        {
            if (ContainsKey(propertyName))
                return (T)_Properties.FirstOrDefault(x => x.Name == propertyName).Value;

            return default(T);
        }

        public object GetValue(eScafProperty property)
        {
            return GetValue(property.ToString());
        }

        public object GetValue(string propertyName)
        {
            if (ContainsKey(propertyName))
                return _Properties.FirstOrDefault(x => x.Name == propertyName).Value;

            return null;
        }

        public void SetValue(eScafProperty property, object value, bool addIfNotExists = true)
        {
            SetValue(property.ToString(), value, addIfNotExists);
        }

        public void SetValue(string propertyName, object value, bool addIfNotExists = true)
        {
            // The old entry is removed and a new one appended, so an updated property moves to the
            // end of the list. Any duplicates of that name collapse to one entry. When the name is
            // absent and addIfNotExists is false, nothing changes.
            if (ContainsKey(propertyName))
            {
                _Properties.RemoveAll(x => x.Name == propertyName);
                _Properties.Add(new ScafProperty(propertyName, value));
            }
            else
            if (addIfNotExists)
                _Properties.Add(new ScafProperty(propertyName, value));
        }

        public bool ContainsKey(string key)
        {
            return _Properties.Any(x => x.Name == key);
        }

        /// <summary>
        /// Unlike SetValue, this never overwrites: an existing name keeps its current value.
        /// </summary>
        public void Add(string name, object value)
        {
            if (!ContainsKey(name))
                _Properties.Add(new ScafProperty(name, value));
        }

        public BaseEntityWithGuidId GetEntity()
        {
            if (!XmlData.IsNullOrEmpty())
            {
                // The pattern matches a BasePoint with z:Id="2" whose X, Y and Z children hold
                // plain or signed numbers. The replacement adds a namespace and the prefix a, so
                // <X>-1.5</X> becomes <a:X>-1.5</a:X>.
                string pattern = @"<BasePoint z:Id=""2""><X>([-]?\d+|[-]?\d+.\d+)</X><Y>([-]?\d+|[-]?\d+.\d+)</Y><Z>([-]?\d+|[-]?\d+.\d+)</Z></BasePoint>";
                string replacement = @"<BasePoint z:Id=""2"" xmlns:a=""http://schemas.datacontract.org/2004/07/Ixrodor.ScaffoldDesigner.Data""><a:X>$1</a:X><a:Y>$2</a:Y><a:Z>$3</a:Z></BasePoint>";
                Regex rgx = new Regex(pattern);
                // Each of these steps writes back into the stored XmlData, so the rewritten
                // payload replaces the original entry.
                XmlData = rgx.Replace(XmlData, replacement);
                // The longer namespace is replaced first.
                // Ixrodor.ScaffoldDesigner.Data.ScafEntities.Foo thus becomes
                // Ixrodor.Designer.LegacyData.Foo; in the other order it would become
                // Ixrodor.Designer.LegacyData.ScafEntities.Foo. The next step also rewrites the
                // namespace URI inserted by the regex.
                XmlData = XmlData.Replace("Ixrodor.ScaffoldDesigner.Data.ScafEntities", "Ixrodor.Designer.LegacyData");
                XmlData = XmlData.Replace("Ixrodor.ScaffoldDesigner.Data", "Ixrodor.Designer.LegacyData");
                // The concrete type is found from TypeName within the Ixrodor.Designer.LegacyData
                // namespace, matching the namespace rewrite above.
                return (BaseEntityWithGuidId)Type.GetType($"Ixrodor.Designer.LegacyData.{TypeName}").DCDeserialize(XmlData);
            }
            else if (!JsonData.IsNullOrEmpty())
            {
                return (BaseEntityWithGuidId)Type.GetType($"Ixrodor.Designer.LegacyData.{TypeName}").JsonDeserialize(JsonData);
            }

            return null;
        }

        /// <summary>
        /// This applies the same payload rewriting as the untyped overload, but deserializes
        /// straight to T without looking up TypeName.
        /// </summary>
        public T GetEntity<T>() where T : BaseEntityWithGuidId
        {
            if (!XmlData.IsNullOrEmpty())
            {
                string pattern = @"<BasePoint z:Id=""2""><X>([-]?\d+|[-]?\d+.\d+)</X><Y>([-]?\d+|[-]?\d+.\d+)</Y><Z>([-]?\d+|[-]?\d+.\d+)</Z></BasePoint>";
                string replacement = @"<BasePoint z:Id=""2"" xmlns:a=""http://schemas.datacontract.org/2004/07/Ixrodor.ScaffoldDesigner.Data""><a:X>$1</a:X><a:Y>$2</a:Y><a:Z>$3</a:Z></BasePoint>";
                Regex rgx = new Regex(pattern);
                XmlData = rgx.Replace(XmlData, replacement);
                XmlData = XmlData.Replace("Ixrodor.ScaffoldDesigner.Data.ScafEntities", "Ixrodor.Designer.LegacyData");
                XmlData = XmlData.Replace("Ixrodor.ScaffoldDesigner.Data", "Ixrodor.Designer.LegacyData");
                return XmlData.DCDeserialize<T>();
            }
            else if (!JsonData.IsNullOrEmpty())
            {
                return JsonData.JsonDeserialize<T>();
            }

            return null;
        }

        public XElement GetXElement(string name = null, bool contains = false)
        {
            if (XmlData.IsNullOrEmpty())
                return null;

            var root = XElement.Parse(XmlData);

            if (name.IsNullOrEmpty())
                return root;

            if (contains)
                return root.Elements().FirstOrDefault(x => x.Name.LocalName.Contains(name));

            return root.Elements().FirstOrDefault(x => x.Name.LocalName == name);
        }

        public string GetDataValue(string name, bool contains = false)
        {
            if (!XmlData.IsNullOrEmpty())
            {
                // When XML is present but the element is missing, the result is null and JSON is
                // not consulted. Value is the concatenated text of the element and all its
                // descendants.
                var element = GetXElement(name, contains);
                if (element != null)
                    return element.Value;
            }
            else if (!JsonData.IsNullOrEmpty())
            {
                var json = JObject.Parse(JsonData);
                // Only a top-level key is looked up. A missing key reads as null.
                return (string)json[name];
            }

            return null;
        }

        public bool HasDataProperty(string name, bool contains = false)
        {
            if (!XmlData.IsNullOrEmpty())
            {
                return GetXElement(name, contains) != null;
            }
            else if (!JsonData.IsNullOrEmpty())
            {
                var json = JObject.Parse(JsonData);
                return json[name] != null;
            }

            return false;
        }

        public void ChangeID(Guid oldId, Guid newId)
        {
            // The comparison uses the lowercase, hyphenated form from Guid.ToString(), and
            // matching entries are rewritten to hold a Guid value. ToList is needed because
            // SetValue modifies the list, which would break enumeration over it.
            Properties.Where(x => x.Value.ToStringOrNull() == oldId.ToString())
                .ToList()
                .ForEach(x => SetValue(x.Name, newId));

            // The text replacement is applied to only one payload: XML if it contains the old ID,
            // otherwise JSON.
            if (!XmlData.IsNullOrEmpty() && XmlData.Contains(oldId.ToString()))
                XmlData = XmlData.Replace(oldId.ToString(), newId.ToString());
            else
            if (!JsonData.IsNullOrEmpty() && JsonData.Contains(oldId.ToString()))
                JsonData = JsonData.Replace(oldId.ToString(), newId.ToString());
        }

        public override bool Equals(object obj)
        {
            if (obj is ScafEntityData)
                return (obj as ScafEntityData).ID == ID;

            return false;
        }

        public Dictionary<string, object> ToDictionary()
        {
            // A name appearing twice in the list makes this throw ArgumentException.
            return Properties.ToDictionary(x => x.Name, y => y.Value);
        }

        public override string ToString()
        {
            return $"ScafEntityData: {TypeName} [{Properties.Count()}]";
        }

        public override int GetHashCode()
        {
            // When ID.IsNullOrEmpty() holds, the default object hash is used instead.
            if (ID.IsNullOrEmpty())
                return base.GetHashCode();

            return ID.GetHashCode();
        }
    }
}
