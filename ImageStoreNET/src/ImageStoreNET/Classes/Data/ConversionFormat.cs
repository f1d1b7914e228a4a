/*
 * Describes an output format of the image bank, with a typed list of such formats. Formats read
 * from the database are built with the full constructor. Merge lays the set values of one format
 * over a copy of another. The list finds formats by id or name, copies itself, or filters out the
 * system formats.
 */
using System;
using System.Collections;
using ImageStoreNET.Classes.Util;

namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// An output format of the image bank: type, size, resolution and quality. System formats are
    /// the thumbnails; the others are formats the editors made. Serialised with the mirroring XML record.
    /// </summary>
    [Serializable]
    public class ConversionFormat
    {
        /// <summary>
        /// The file as it is stored: no conversion.
        /// </summary>
        public static ConversionFormat Original
        {
            // A new object is made on each access, so callers may change it freely: id 0, no type,
            // no sizes, aspect ratio kept, marked as a system format.
            get { return new ConversionFormat(0, "Original", ConversionFormatTypes.None, 0, 0, 0, true, false, true, null, 0); }
        }

        /// <summary>
        /// Only the aspect ratio defaults to true; every other value stays zero, false or null.
        /// </summary>
        public ConversionFormat() { KeepAspectRatio = true; }

        /// <summary>
        /// Download is not a parameter, so it stays false.
        /// </summary>
        public ConversionFormat(int conversionFormatId, string name, ConversionFormatTypes conversionFormatType, int height, int width,
            int dpi, bool keepAspectRatio, bool unsharpMask, bool isSystemFormat, string iccProfile, int compressionQuality)
        {
            ConversionFormatId = conversionFormatId;
            Name = name;
            ConversionFormatType = conversionFormatType;
            Height = height;
            Width = width;
            DPI = dpi;
            KeepAspectRatio = keepAspectRatio;
            UnsharpMask = unsharpMask;
            IsSystemFormat = isSystemFormat;
            ICCProfile = iccProfile;
            CompressionQuality = compressionQuality;
        }

        public int ConversionFormatId { get; set; }
        public string Name { get; set; }
        public ConversionFormatTypes ConversionFormatType { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int DPI { get; set; }
        public bool KeepAspectRatio { get; set; }
        public bool UnsharpMask { get; set; }
        public bool IsSystemFormat { get; set; }
        public string ICCProfile { get; set; }
        public int CompressionQuality { get; set; }
        public bool Download { get; set; }

        /// <summary>
        /// This format with the settings that the other one gives laid over it: sizes, resolution,
        /// quality and profile when set there, its type merged in, its aspect-ratio choice.
        /// </summary>
        public ConversionFormat Merge(ConversionFormat other)
        {
            // MemberwiseClone makes a shallow copy, so this format is left unchanged; when other
            // is null, the copy is returned as is.
            ConversionFormat merged = (ConversionFormat)MemberwiseClone();
            if (other == null) return merged;
            // A None type in other keeps this format's type; any other type is combined with it by
            // ConversionFormatTypeFactory.MergeFormatTypes.
            if (other.ConversionFormatType != ConversionFormatTypes.None)
                merged.ConversionFormatType = ConversionFormatTypeFactory.MergeFormatTypes(ConversionFormatType, other.ConversionFormatType);
            // A zero or negative value in other means not set, so this format's value is kept: 800
            // x 600 merged with width 200 and height 0 gives 200 x 600.
            if (other.Height > 0) merged.Height = other.Height;
            if (other.Width > 0) merged.Width = other.Width;
            if (other.DPI > 0) merged.DPI = other.DPI;
            if (other.CompressionQuality > 0) merged.CompressionQuality = other.CompressionQuality;
            if (!string.IsNullOrEmpty(other.ICCProfile)) merged.ICCProfile = other.ICCProfile;
            // Unlike the sizes, the aspect-ratio choice always comes from other, whether true or
            // false.
            merged.KeepAspectRatio = other.KeepAspectRatio;
            // Unsharp mask and download are on when either format has them on.
            merged.UnsharpMask = UnsharpMask || other.UnsharpMask;
            merged.Download = Download || other.Download;
            return merged;
        }
    }

    public class ConversionFormatList : CollectionBase, ICloneable
    {
        public ConversionFormat this[int index]
        {
            get { return (ConversionFormat)List[index]; }
        }

        public int Add(ConversionFormat format)
        {
            return List.Add(format);
        }

        public object Clone()
        {
            // The new list holds the same ConversionFormat objects, so changing a format through
            // the clone also changes it here; only adding and removing are separate.
            ConversionFormatList clone = new ConversionFormatList();
            clone.InnerList.AddRange(InnerList);
            return clone;
        }

        public ConversionFormat GetConversionFormatByConversionFormatId(int conversionFormatId)
        {
            foreach (ConversionFormat format in List)
            {
                if (format.ConversionFormatId == conversionFormatId) return format;
            }
            return null;
        }

        /// <summary>
        /// The match is on the exact, case-sensitive name; DataFactory uses it to find the
        /// thumbnail formats.
        /// </summary>
        internal ConversionFormat GetConversionFormatByName(string name)
        {
            foreach (ConversionFormat format in List)
            {
                if (format.Name == name) return format;
            }
            return null;
        }

        /// <summary>
        /// The formats the editors made, without the system formats.
        /// </summary>
        public ConversionFormatList UserFormats
        {
            get
            {
                // A new list is built on each access, holding the same objects in their original
                // order.
                ConversionFormatList userFormats = new ConversionFormatList();
                foreach (ConversionFormat format in List)
                {
                    if (!format.IsSystemFormat) userFormats.Add(format);
                }
                return userFormats;
            }
        }
    }
}
