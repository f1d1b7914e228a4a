using System;

namespace ImageStoreNET.Classes.Util
{
    /// <summary>
    /// What an image URL asks for. Big, Image, Max and Conversion are the full-size scopes that a
    /// watermark format applies to (Mirroring's mask 384+6); EpiServer marks a preview in CMS edit mode.
    /// </summary>
    [Flags]
    public enum ImageScopes
    {
        None = 0,
        IconThumbnail = 1,
        Big = 2,
        Image = 4,
        SmallThumbnail = 8,
        BigThumbnail = 16,
        Thumbnail = 32,
        Small = 64,
        Max = 128,
        Conversion = 256,
        EpiServer = 512
    }

    /// <summary>
    /// The output file type of a conversion, with Watermark as a flag that can be merged into it.
    /// </summary>
    [Flags]
    public enum ConversionFormatTypes
    {
        None = 0,
        Jpeg = 1,
        Watermark = 256
    }

    public static class ConversionFormatTypeFactory
    {
        /// <summary>
        /// The type named (case does not matter), else fallback.
        /// </summary>
        public static ConversionFormatTypes GetConversionFormatType(string name, ConversionFormatTypes fallback)
        {
            try
            {
                if (!string.IsNullOrEmpty(name)) return (ConversionFormatTypes)Enum.Parse(typeof(ConversionFormatTypes), name.Trim(), true);
            }
            catch (ArgumentException) { }
            return fallback;
        }

        public static ConversionFormatTypes MergeFormatTypes(ConversionFormatTypes first, ConversionFormatTypes second)
        {
            return first | second;
        }
    }
}
