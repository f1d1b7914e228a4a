using EPiServer.Core;
using EPiServer.PlugIn;

namespace ImageStoreNET
{
    /// <summary>
    /// Image list property: holds the id of an image list (its options, images and metadata are
    /// stored by the image bank). Edited by <see cref="PropertyImageListControl"/> and shown by
    /// <see cref="ImageListProperty"/>.
    /// </summary>
    [PageDefinitionTypePlugIn]
    public class PropertyImageList : PropertyNumber
    {
        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyImageListControl();
        }
    }
}
