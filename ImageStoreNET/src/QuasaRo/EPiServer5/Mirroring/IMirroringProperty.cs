/*
 * Declares the per-property operations used when mirroring. They read a virtual file name, export
 * file, data object, import/export flags and conversion settings from a RawProperty, and return a
 * RawProperty with a new file name, id or format set.
 */
using EPiServer.Core;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Developer.Core;
using ImageStoreNET.CMS.Data;

namespace QuasaRo.EPiServer5.Mirroring
{
    public interface IMirroringProperty
    {
        string GetVirtualFilename(RawProperty rawProperty);
        System.IO.FileInfo GetExportingFile(RawProperty rawProperty);
        ImageStoreNET.Classes.Data.DataObject GetDataObject(RawProperty rawProperty);
        /// <summary>
        /// The setters return a RawProperty, so callers should carry on with the returned value.
        /// </summary>
        RawProperty SetImageFileName(RawProperty rawProperty, string filename);
        RawProperty SetNewId(RawProperty rawProperty, string newId);
        bool IsImported(RawProperty rawProperty);
        bool IsExported(RawProperty rawProperty);
        ImageStorageTypes GetImportImageStorageTypes(RawProperty rawProperty);
        ConversionFormat GetExportConversionFormat(RawProperty rawProperty);
        RawProperty SetImportConversionFormat(RawProperty rawProperty, int formatId);

    }
}
