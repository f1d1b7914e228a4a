using System;
using EPiServer.Core;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Util;
using ImageStoreNET.Classes.Handlers;
using System.IO;

namespace QuasaRo.EPiServer5.Mirroring
{
    /// <summary>
    /// The raw value is a comma-separated list that may end in a comma. Parts containing "exp:" are
    /// exported file names; the other parts are image ids.
    /// </summary>
    internal class MirroringPropertyQuasaRoFileList : IMirroringProperty
    {


        #region IMirroringProperty Members

        /// <summary>
        /// Gets an quasaros DataObject from EPiServers RawProperty
        /// Returns null if not valid Document
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public ImageStoreNET.Classes.Data.DataObject GetDataObject(EPiServer.Core.RawProperty rawProperty)
        {
            string rawPropertyValue = rawProperty.Value;
            // Removing one trailing comma stops Split from producing an empty last part.
            if (rawPropertyValue.EndsWith(",")) rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);
            string[] DataObjectIdArray = rawPropertyValue.Split(',');

            //for the legth of the image id array
            for (int i = 0; i < DataObjectIdArray.Length; i++)
            {
                //A new virtual imagename contains "exp:"
                //we are looking for an id
                if (!DataObjectIdArray[i].Contains("exp:"))
                {
                    DataObject returnDataObject = null;

                    //try to cast it to an int
                    int imgid = -1;

                    // A part that is not a number gives -1 and null. The method always returns
                    // after the first part without "exp:".
                    if (!int.TryParse(DataObjectIdArray[i], out imgid)) imgid = -1;
                    if (imgid != -1)
                    {
                        //if cast went well, get the data object from id
                        ImageStoreNET.Classes.Data.DataFactory.Instance.GetDataObject(imgid, out returnDataObject);
                    }

                    //return the data object
                    return returnDataObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the fileobject that represents the document that should be exported to EPiServer
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public FileInfo GetExportingFile(EPiServer.Core.RawProperty rawProperty)
        {
            //Get the propertys raw value
            string rawPropertyValue = rawProperty.Value;
            
            //Remove trail comma if it exists
            if (rawPropertyValue.EndsWith(",")) 
                rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);
            
            //Split propertys to an array
            string[] DataObjectIdArray = rawPropertyValue.Split(',');

            //for the legth of the image id array
            for (int i = 0; i < DataObjectIdArray.Length; i++)
            {
                //A new virtual imagename contains "exp:"
                //we are looking for an id
                if (!DataObjectIdArray[i].Contains("exp:"))
                {
                    FileInfo fiReturnFile = null;

                    //try to cast it to an int
                    int imgid = -1;

                    // As in GetDataObject, a part that fails to parse gives -1 and null; only the
                    // first part without "exp:" is used.
                    if (!int.TryParse(DataObjectIdArray[i], out imgid)) imgid = -1;
                    if (imgid != -1)
                    {

                        UrlBuilder urlbuilder = new UrlBuilder();
                        urlbuilder.Id = imgid;

                        fiReturnFile = ImageHandler.ParseUrlAndGetImage(urlbuilder.ToString()).File;
                    }

                    //return the file object
                    return fiReturnFile;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the imagename from the virtual folder
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public string GetVirtualFilename(EPiServer.Core.RawProperty rawProperty)
        {
            int index = 0;

            //Get the propertys raw value
            string rawPropertyValue = rawProperty.Value;

            //Remove trail comma if it exists
            if (rawPropertyValue.EndsWith(","))
                rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);

            //Split propertys to an array
            string[] DataObjectIdArray = rawPropertyValue.Split(',');
            
            //Look for first occurence without virtual string
            for (int i = 0; i < DataObjectIdArray.Length; i++) 
            {
                // The name is taken from the part just before the first id part. If the first part
                // is already an id, index becomes -1 and null is returned. If no id part exists,
                // the last part is used.
                index = i;
                if (!DataObjectIdArray[i].Contains("exp:"))
                {   
                    //When id is found step back a step 
                    //get virtual imagename from that field
                    index--;
                        break;    
                }
            }
            //check if valid string found
            if (index < 0)
                return null;

            //return the name
            return DataObjectIdArray[index].Substring(DataObjectIdArray[index].LastIndexOf("exp:") + 4);        
        }

        /// <summary>
        /// Sets a new dataobject id, when a file has beed modified. Loops the hole
        /// RawProperty to find the correct data object id to modify.
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <param name="newId"></param>
        /// <returns></returns>
        public EPiServer.Core.RawProperty SetNewId(EPiServer.Core.RawProperty rawProperty, string newId)
        {
            int index = 0;

            //Get the propertys raw value
            string rawPropertyValue = rawProperty.Value;

            //Remove trail comma if it exists
            if (rawPropertyValue.EndsWith(","))
                rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);

            //Split propertys to an array
            string[] DataObjectIdArray = rawPropertyValue.Split(',');

            //Look for first occurence without virtual string
            for (int i = 0; i < DataObjectIdArray.Length; i++)
            {
                // The part before the first id is replaced, following the same index rule as
                // GetVirtualFilename.
                index = i;
                if (!DataObjectIdArray[i].Contains("exp:"))
                {
                    //When id is found step back a step 
                    //and we have the index to modyfy
                    index--;
                    break;
                }
            }

            //check if valid string found
            if (index < 0)
                return rawProperty;

            //modify the string array
            DataObjectIdArray[index] =  newId;

            //put it all together
            string newString = "";

            // The rebuilt value always ends with a comma, matching the format the other methods
            // strip.
            for (int i = 0; i < DataObjectIdArray.Length; i++)
                {
                    newString += DataObjectIdArray[i]+",";
                }

            //return the modified string
            rawProperty.Value = newString;
            return rawProperty;
        }

        /// <summary>
        /// Find out if the Image Is imported
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public bool IsImported(EPiServer.Core.RawProperty rawProperty)
        {
            //Get raw value
            string rawPropertyValue = rawProperty.Value;

            //Remove last comma
            if (rawPropertyValue.EndsWith(","))
                rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);

            //Split to string array
            string[] DataObjectIdArray = rawPropertyValue.Split(',');

            //go through whole property while setting the modified id to search for
            foreach ( string DataObjectId in DataObjectIdArray ) 
            {
                //if this is a virtual image -> return false
                if(DataObjectId.Contains("exp:"))
                    return false;
            }
            //if we make all the way through, then there where no virtual images -> return true
            return true;
        }

        /// <summary>
        /// Find out if the Property is a valid epi document
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public bool IsExported(EPiServer.Core.RawProperty rawProperty)
        {
            //Get raw value
            string rawPropertyValue = rawProperty.Value;

            //Remove last comma
            if (rawPropertyValue.EndsWith(","))
                rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);

            //Split to string array
            string[] PropertyPartsArray = rawPropertyValue.Split(',');

            //go through whole property while setting the modified id to search for
            foreach (string Property in PropertyPartsArray)
            {
                //if this is not a virtual image -> return false
                if (!Property.Contains("exp:"))
                    return false;
            }
            //if we make all the way through, then all parts are virtual images -> return true
            return true;
        }

        /// <summary>
        /// Set the new filename representing the file in the virtual folder
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public EPiServer.Core.RawProperty SetImageFileName(EPiServer.Core.RawProperty rawProperty, string filename)
        {
            //Get the propertys raw value
            string rawPropertyValue = rawProperty.Value;

            //Remove trail comma if it exists
            if (rawPropertyValue.EndsWith(","))
                rawPropertyValue = rawPropertyValue.Substring(0, rawPropertyValue.Length - 1);

            //Split propertys to an array
            string[] DataObjectIdArray = rawPropertyValue.Split(',');
            
            //Look for first occurence with image id
            for (int i = 0; i < DataObjectIdArray.Length; i++)
            {
                // The first id part gets "exp:" and the mirroring path with the file name
                // appended; later parts are left unchanged, and the result ends with a comma.
                if (!DataObjectIdArray[i].Contains("exp:"))
                {
                    //When id is found go on and set the filename
                    //to last imageid of the array
                    //(due to the defenition of a ImageFile array)
                    DataObjectIdArray[i] = DataObjectIdArray[i] + "exp:" + Se.AlteTec.UriUtil.EnsureSlashAtEnd(ImageStoreNET.Classes.Data.DataFactory.Instance.MirroringVirtualPath) + filename;
                    break;
                }
            }

            //put it all together
            string newString = "";

            for (int i = 0; i < DataObjectIdArray.Length; i++)
            {
                newString += DataObjectIdArray[i] + ",";
            }

            //return the modified es
            rawProperty.Value = newString;
            return rawProperty;
            
        }

        /// <summary>
        /// Gets the imagestorage type of the original image, used when downloading a file
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public ImageStorageTypes GetImportImageStorageTypes(EPiServer.Core.RawProperty rawProperty)
        {
	        return ImageStorageTypes.Original;
        }

        /// <summary>
        /// Gets the imagestorage conversion format object from a specific rawproperty
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <returns></returns>
        public ConversionFormat GetExportConversionFormat(EPiServer.Core.RawProperty rawProperty)
        {
            return null;
        }

        /// <summary>
        /// Sets the usage of a conversion format, overrides the format already defined
        /// when downloading/importing an file
        /// </summary>
        /// <param name="rawProperty"></param>
        /// <param name="formatId"></param>
        /// <returns></returns>
        public EPiServer.Core.RawProperty SetImportConversionFormat(EPiServer.Core.RawProperty rawProperty, int formatId)
        {
            return rawProperty;
        }
        #endregion
    }
}
