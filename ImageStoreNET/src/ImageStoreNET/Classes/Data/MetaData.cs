using System;
using System.Collections;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// The kind of value a metadata field holds.
    /// </summary>
    [Serializable]
    public class MetaDataType
    {
        public MetaDataType() { }

        public MetaDataType(int metaDataTypeId)
        {
            MetaDataTypeId = metaDataTypeId;
        }

        public int MetaDataTypeId { get; set; }
    }

    /// <summary>
    /// A metadata field of the image bank, or, in a file's list, the field with the file's value.
    /// Two MetaData are equal when they are the same field.
    /// </summary>
    [Serializable]
    public class MetaData
    {
        public MetaData() { MetaDataType = new MetaDataType(1); }

        public MetaData(int metaDataId, string name, string description, bool mustBeEntered, bool albumMustBeEntered,
            bool useAsAltText, bool useAsSystemAltText, bool defaultShow, int metaDataTypeId, int sortOrder)
        {
            MetaDataId = metaDataId;
            Name = name;
            Description = description;
            MustBeEntered = mustBeEntered;
            AlbumMustBeEntered = albumMustBeEntered;
            UseAsAltText = useAsAltText;
            UseAsSystemAltText = useAsSystemAltText;
            DefaultShow = defaultShow;
            MetaDataType = new MetaDataType(metaDataTypeId);
            SortOrder = sortOrder;
        }

        public int MetaDataId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool MustBeEntered { get; set; }
        public bool AlbumMustBeEntered { get; set; }
        public bool UseAsAltText { get; set; }
        public bool UseAsSystemAltText { get; set; }
        public bool DefaultShow { get; set; }
        public MetaDataType MetaDataType { get; set; }
        public int SortOrder { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// The field name in the user's language (key /ImageStoreEPi/MetaData/&lt;Name&gt;), else the name.
        /// </summary>
        public string TranslatedName
        {
            get { return DataFactory.Instance.IConfig.Translate("/ImageStoreEPi/MetaData/" + Name, Name); }
        }

        /// <summary>
        /// A copy that carries its own value.
        /// </summary>
        public MetaData Copy()
        {
            return (MetaData)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            MetaData other = obj as MetaData;
            return other != null && other.MetaDataId == MetaDataId;
        }

        public override int GetHashCode()
        {
            return MetaDataId;
        }
    }

    [Serializable]
    public class MetaDataList : CollectionBase
    {
        public MetaData this[int index]
        {
            get { return (MetaData)List[index]; }
        }

        public int Add(MetaData metaData)
        {
            return List.Add(metaData);
        }

        /// <summary>
        /// Removes the field with the same id (see MetaData.Equals).
        /// </summary>
        public void Remove(MetaData metaData)
        {
            int index = List.IndexOf(metaData);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public bool Contains(MetaData metaData)
        {
            return List.Contains(metaData);
        }

        /// <summary>
        /// A new list holding the same fields, so that it may be changed without changing this one.
        /// </summary>
        public MetaDataList Clone
        {
            get
            {
                MetaDataList clone = new MetaDataList();
                clone.InnerList.AddRange(InnerList);
                return clone;
            }
        }

        public MetaData GetMetaDataByMetaDataId(int metaDataId)
        {
            foreach (MetaData metaData in List)
            {
                if (metaData.MetaDataId == metaDataId)
                {
                    return metaData;
                }
            }
            return null;
        }
    }
}
