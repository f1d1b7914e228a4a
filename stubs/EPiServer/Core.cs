// Stand-in for the EPiServer CMS 5 host: pages, page references and the property types that keep
// a page's values, the raw form properties take in export packages, and the plug-in attribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using EPiServer.Web.PropertyControls;

namespace EPiServer.Core
{
    public class PageReference
    {
        public PageReference(int id) : this(id, 0) { }

        public PageReference(int id, int workId)
        {
            ID = id;
            WorkID = workId;
        }

        public int ID { get; private set; }

        /// <summary>The page version; 0 means the latest.</summary>
        public int WorkID { get; private set; }

        public static bool IsNullOrEmpty(PageReference pageLink)
        {
            return pageLink == null || pageLink.ID <= 0;
        }
    }

    public class PageData
    {
        private readonly PropertyDataCollection _property = new PropertyDataCollection();

        public PageData() : this(new PageReference(0)) { }

        public PageData(PageReference pageLink)
        {
            PageLink = pageLink;
        }

        public PageReference PageLink { get; set; }
        public PageReference ParentLink { get; set; }
        public string PageName { get; set; }

        public int WorkPageID
        {
            get { return PageLink == null ? 0 : PageLink.WorkID; }
        }

        public PropertyDataCollection Property
        {
            get { return _property; }
        }

        /// <summary>The value of the named property; null when the page has no such property.</summary>
        public object this[string name]
        {
            get
            {
                PropertyData property = _property[name];
                return property == null ? null : property.Value;
            }
        }

        internal PageData Copy()
        {
            PageData copy = new PageData(PageLink);
            copy.ParentLink = ParentLink;
            copy.PageName = PageName;
            foreach (PropertyData property in _property)
                copy.Property.Add(property.Name, property.Copy());
            return copy;
        }
    }

    /// <summary>
    /// The properties of a page, in order, found by index or by name (ignoring case). A property
    /// added without a page definition id gets the id of its name.
    /// </summary>
    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly List<PropertyData> _items = new List<PropertyData>();

        public int Count
        {
            get { return _items.Count; }
        }

        public PropertyData this[int index]
        {
            get { return _items[index]; }
        }

        public PropertyData this[string name]
        {
            get { return _items.Find(delegate(PropertyData p) { return string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase); }); }
        }

        public void Add(string name, PropertyData property)
        {
            property.Name = name;
            if (property.PageDefinitionID == 0)
                property.PageDefinitionID = DataFactory.Instance.GetPageDefinitionID(name);
            _items.Add(property);
        }

        public IEnumerator<PropertyData> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    /// <summary>
    /// One value of a page. ToString gives the value as text (empty when there is none).
    /// </summary>
    public abstract class PropertyData
    {
        protected PropertyData()
        {
            IsPropertyData = true;
        }

        public string Name { get; set; }
        public int PageDefinitionID { get; set; }

        /// <summary>True for the properties a page type defines, false for the page's built-in ones.</summary>
        public bool IsPropertyData { get; set; }

        public abstract object Value { get; set; }

        /// <summary>The control that shows and edits this property.</summary>
        public abstract IPropertyControl CreatePropertyControl();

        public override string ToString()
        {
            object value = Value;
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal PropertyData Copy()
        {
            PropertyData copy = (PropertyData)Activator.CreateInstance(GetType());
            copy.Name = Name;
            copy.PageDefinitionID = PageDefinitionID;
            copy.IsPropertyData = IsPropertyData;
            copy.Value = Value;
            return copy;
        }
    }

    /// <summary>A short text; an empty text is stored as null.</summary>
    public class PropertyString : PropertyData
    {
        private string _value;

        public PropertyString() { }

        public PropertyString(string value)
        {
            String = value;
        }

        public string String
        {
            get { return _value; }
            set { _value = string.IsNullOrEmpty(value) ? null : value; }
        }

        public override object Value
        {
            get { return String; }
            set { String = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyStringControl();
        }
    }

    /// <summary>A long text, such as HTML; an empty text is stored as null.</summary>
    public class PropertyLongString : PropertyData
    {
        private string _value;

        public PropertyLongString() { }

        public PropertyLongString(string value)
        {
            Value = value;
        }

        public override object Value
        {
            get { return _value; }
            set
            {
                string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
                _value = string.IsNullOrEmpty(text) ? null : text;
            }
        }

        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyLongStringControl();
        }
    }

    /// <summary>
    /// A whole number. Value is null when none is set; setting a text parses it, and an empty text
    /// clears the value.
    /// </summary>
    public class PropertyNumber : PropertyData
    {
        private int? _value;

        public PropertyNumber() { }

        public PropertyNumber(int value)
        {
            Number = value;
        }

        public int Number
        {
            get { return _value ?? 0; }
            set { _value = value; }
        }

        public override object Value
        {
            get { return _value.HasValue ? (object)_value.Value : null; }
            set
            {
                string text = value as string;
                if (value == null || (text != null && text.Trim().Length == 0))
                    _value = null;
                else if (text != null)
                    _value = int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                else
                    _value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyNumberControl();
        }
    }

    public enum RenderType
    {
        Default,
        Edit
    }

    public enum TableRowLayout
    {
        Normal
    }

    /// <summary>A control that shows a property (RenderType.Default) or edits it (RenderType.Edit).</summary>
    public interface IPropertyControl
    {
        PropertyData PropertyData { get; set; }
        RenderType RenderType { get; set; }
        void ApplyEditChanges();
    }

    /// <summary>A property as an export package holds it: its name, type name and value as text.</summary>
    public class RawProperty
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string TypeName { get; set; }
        public string Value { get; set; }
    }
}

namespace EPiServer.Core.Transfer
{
    /// <summary>
    /// One property on its way into or out of an export package. Handlers may replace PropertySource
    /// or change its value; IsHandled tells the transfer that the value needs no further work.
    /// </summary>
    public class TransformPropertyEventArgs : EventArgs
    {
        public TransformPropertyEventArgs(EPiServer.Core.RawProperty source, EPiServer.Core.RawProperty destination)
        {
            PropertySource = source;
            PropertyDestination = destination;
        }

        public EPiServer.Core.RawProperty PropertySource { get; set; }
        public EPiServer.Core.RawProperty PropertyDestination { get; set; }
        public bool IsHandled { get; set; }
    }
}

namespace EPiServer.SpecializedProperties
{
    /// <summary>The URL of an image.</summary>
    public class PropertyImageUrl : EPiServer.Core.PropertyString { }

    /// <summary>HTML text edited in the rich text editor.</summary>
    public class PropertyXhtmlString : EPiServer.Core.PropertyLongString { }
}

namespace EPiServer.PlugIn
{
    /// <summary>Marks a property class that editors can choose as a property type of a page type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PageDefinitionTypePlugInAttribute : Attribute { }
}
