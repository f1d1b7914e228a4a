using EPiServer.Core;

namespace QuasaRo.EPiServer5.Mirroring
{
    /// <summary>
    /// Chooses the mirroring hooks for a property by its type name.
    /// </summary>
    public static class MirroringPropertyFactory
    {
        /// <summary>
        /// Returns the hooks for an image, URL, file list or XhtmlString property, or null for
        /// any other type, whose value is then exported as it is.
        /// </summary>
        public static IMirroringProperty GetProperty(RawProperty rawProperty)
        {
            if (rawProperty == null || rawProperty.TypeName == null)
                return null;

            // The type name may carry the assembly after a comma.
            switch (rawProperty.TypeName.Split(',')[0].Trim())
            {
                case "ImageStoreNET.ImageType":
                    return new MirroringPropertyImageType();
                case "ImageStoreNET.Developer.WebControls.PropertyQuasaRoURL":
                    return new MirroringPropertyURL();
                case "ImageStoreNET.Developer.WebControls.PropertyQuasaRoFileList":
                    return new MirroringPropertyQuasaRoFileList();
                case "EPiServer.SpecializedProperties.PropertyXhtmlString":
                    return new MirroringPropertyFreeText();
                default:
                    return null;
            }
        }
    }
}
