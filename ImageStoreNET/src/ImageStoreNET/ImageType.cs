using EPiServer.Core;
using EPiServer.PlugIn;

namespace ImageStoreNET
{
    /// <summary>
    /// Image property: one image bank image, stored as "url~imageId~altText".
    /// Edited and shown by <see cref="ImageTypeControl"/>.
    /// </summary>
    [PageDefinitionTypePlugIn]
    public class ImageType : PropertyLongString
    {
        public override IPropertyControl CreatePropertyControl()
        {
            return new ImageTypeControl();
        }
    }
}
