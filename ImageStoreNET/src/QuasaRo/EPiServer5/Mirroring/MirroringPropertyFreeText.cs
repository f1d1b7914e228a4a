/*
 * Reads and rewrites the image references held in the HTML of a free-text property while pages are
 * mirrored. Export-side methods (GetDataObject, GetExportingFile, GetExportConversionFormat,
 * SetImageFileName, SetImportConversionFormat) look at unmarked handler references. Import-side
 * methods (GetVirtualFilename, GetImportImageStorageTypes, SetNewId) look at marked ones, and
 * IsImported and IsExported report whether any reference of either kind remains. No state is kept
 * between calls: each method parses the raw value again. Only the setters write an edit back, by
 * assigning the serialised document to rawProperty.Value.
 */
using System;
using System.IO;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Util;
using ImageStoreNET.Classes.Handlers;
using EPiServer.Core;
using Se.AlteTec.Web.MILHtml;
using Se.AlteTec;

namespace QuasaRo.EPiServer5.Mirroring {
    /// <summary>
    /// A reference marked with "QuasaRoHandler.aspx?exp=" is awaiting import; one without the
    /// marker is still a live export reference. Each method acts only on the first matching img or
    /// a element.
    /// </summary>
    class MirroringPropertyFreeText : IMirroringProperty {

        #region IMirroringProperty Members

        /// <summary>
        /// Parses the handler URL of the first unmarked reference and loads its stored object by
        /// id. An id of -1 means there is no database id, so the scan goes on to the next element.
        /// Returns null when no reference qualifies.
        /// </summary>
        public DataObject GetDataObject( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx" ) &&
                        !el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        // href wins over src. An element with neither a non-null href nor a
                        // non-null src is passed over and the scan continues.
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        if( attr != null ) {
                            UrlBuilder ub = UrlBuilder.ParseUrl( attr.Value );
                            if( ub.Id != -1 ) {
                                DataObject result = null;
                                DataFactory.Instance.GetDataObject( ub.Id, out result );
                                return result;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same search as GetDataObject, but resolves the image through ImageHandler and
        /// returns its file.
        /// </summary>
        public FileInfo GetExportingFile( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx" ) &&
                        !el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        if( attr != null ) {
                            UrlBuilder ub = UrlBuilder.ParseUrl( attr.Value );
                            if( ub.Id != -1 ) {
                                // ub.ToString() rebuilds the URL from its parsed parts before it
                                // is handed to the handler.
                                return ImageHandler.ParseUrlAndGetImage( ub.ToString() ).File;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the mirroring path that SetImageFileName appended to the first marked reference.
        /// </summary>
        public string GetVirtualFilename( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        if( attr != null ) {
                            // LastIndexOf plus 4 skips the four characters of "exp=". For example,
                            // "...QuasaRoHandler.aspx?id=5?exp=/Mirror/x.jpg" yields
                            // "/Mirror/x.jpg".
                            return attr.Value.Substring( attr.Value.LastIndexOf( "exp=" ) + 4 );

                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses its own document instead of calling GetNodeList, because the edited attribute
        /// must be serialised back through doc.HTML.
        /// </summary>
        public RawProperty SetNewId( RawProperty rawProperty, string newId ) {
            HtmlParser p = new HtmlDomainTreeParser( false, false );
            HtmlDocument doc = p.Parse( rawProperty.Value );

            // Get images
            HtmlNodeCollection col = doc.Nodes.FindByName( "img" );
            col.Add( doc.Nodes.FindByName( "a", true ) );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        // Everything from the first "?exp=" onward is cut off, which restores the
                        // URL to its form before SetImageFileName appended the marker.
                        if( attr != null ) {
                            // Remove exp=
                            attr.Value = attr.Value.Substring( 0, attr.Value.IndexOf( "?exp=" ) );

                            // Set id or filename
                            UrlBuilder ub = UrlBuilder.ParseUrl( attr.Value );
                            // A file-stored reference takes newId as its filename and drops the
                            // id. Any other reference becomes database-stored with newId as its
                            // id: "42" gives Id 42, while a non-numeric value such as "abc" makes
                            // int.Parse throw, and the id falls back to -1.
                            if( ub.StorageType == ImageStorageTypes.File ) {
                                ub.Filename = newId;
                                ub.Id = -1;
                            } else {
                                ub.StorageType = ImageStorageTypes.Database;
                                ub.Filename = "";
                                try {
                                    ub.Id = int.Parse( newId );
                                } catch {
                                    ub.Id = -1;
                                }
                            }

                            attr.Value = ub.ToString();
                            // Only the first marked reference is rewritten.
                            break; // Break for loop
                        } else {
                            // A marked element that has neither a usable href nor a usable src
                            // stops the whole call instead of being skipped.
                            throw new NullReferenceException( "Invalid QuasaRo reference in the free text editor (" + rawProperty.DisplayName + ")" );
                        }
                    }
                }
            }

            // The serialised document is written back whether or not any element matched.
            rawProperty.Value = doc.HTML;

            return rawProperty;
        }

        /// <summary>
        /// Returns false while any img or a element still carries the marker, without looking at
        /// attributes. Empty HTML gives true.
        /// </summary>
        public bool IsImported( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                // Image import
                if( col[i] is HtmlElement && col[i].ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false while any unmarked handler reference remains, so a value whose references
        /// are all marked, or that has none, gives true.
        /// </summary>
        public bool IsExported( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx" ) &&
                        !el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Marks the first unmarked reference that has a database id for export by appending the
        /// marker, the mirroring virtual path and the file name.
        /// </summary>
        public RawProperty SetImageFileName( RawProperty rawProperty, string filename ) {
            HtmlParser p = new HtmlDomainTreeParser( false, false );
            HtmlDocument doc = p.Parse( rawProperty.Value );

            // Get images
            HtmlNodeCollection col = doc.Nodes.FindByName( "img" );
            col.Add( doc.Nodes.FindByName( "a", true ) );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx" ) &&
                        !el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        // A reference with no database id (-1), such as a file-stored image, is
                        // not exported, so it is passed over, as in GetExportingFile.
                        if( attr != null && UrlBuilder.ParseUrl( attr.Value ).Id == -1 )
                            continue;

                        if( attr != null ) {
                            // With a mirroring path of "/Mirror", EnsureSlashAtEnd gives
                            // "/Mirror/", so a file name of "x.jpg" appends "?exp=/Mirror/x.jpg".
                            attr.Value = attr.Value + "?exp=" + UriUtil.EnsureSlashAtEnd( DataFactory.Instance.MirroringVirtualPath ) + filename;
                            rawProperty.Value = doc.HTML;
                            return rawProperty;
                        }
                    }
                }
            }

            // With no qualifying reference, rawProperty is returned with its Value untouched.
            return rawProperty;
        }

        /// <summary>
        /// Looks only at the first marked element. The marker is stripped from a parsed copy, so
        /// rawProperty itself is not changed. Any result other than file storage, or no marked
        /// element at all, yields Database.
        /// </summary>
        public ImageStorageTypes GetImportImageStorageTypes( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        if( attr != null ) {
                            // Remove exp=
                            attr.Value = attr.Value.Substring( 0, attr.Value.IndexOf( "?exp=" ) );

                            // Was it stored in file system?
                            UrlBuilder ub = UrlBuilder.ParseUrl( attr.Value );
                            if( ub.StorageType == ImageStorageTypes.File )
                                return ub.StorageType;
                        }

                        // The scan ends at the first marked element even when it has no usable
                        // attribute.
                        break;
                    }
                }
            }

            return ImageStorageTypes.Database;
        }



        /// <summary>
        /// Returns the album conversion format named by the first unmarked reference's format id,
        /// looked up in the stored object's album. Unlike GetDataObject, an unmarked element
        /// without a usable href or src ends the search with null.
        /// </summary>
        public ConversionFormat GetExportConversionFormat( RawProperty rawProperty ) {
            HtmlNodeCollection col = GetNodeList( rawProperty.Value );

            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx" ) &&
                        !el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {

                        HtmlAttribute attr = null;
                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];

                        if( attr != null ) {
                            UrlBuilder ub = UrlBuilder.ParseUrl( attr.Value );
                            // Zero or less means no conversion format, so the original file is
                            // exported. A reference with no stored image (a file-stored one has id
                            // -1) is passed over, as GetDataObject does.
                            if( ub.ConversionFormatId > 0 ) {
                                DataObject dataObject;
                                DataFactory.Instance.GetDataObject( ub.Id, out dataObject );
                                // With no stored object for the id, the scan moves on to the next
                                // element.
                                if( dataObject == null ) continue;
                                // The format is matched by id against the album's list. If none
                                // matches, the scan continues with later elements.
                                foreach( ConversionFormat format in dataObject.Album.ConversionFormats ) {
                                    if( format.ConversionFormatId == ub.ConversionFormatId ) {
                                        return format;
                                    }
                                }
                            }
                        } else {
                            return null;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the conversion format id of an unmarked reference. The loop does not stop at a
        /// match, so attr ends up holding the last unmarked reference seen before the first marked
        /// element, or before the end of the list.
        /// </summary>
        public RawProperty SetImportConversionFormat( RawProperty rawProperty, int formatId ) {
            HtmlParser p = new HtmlDomainTreeParser( false, false );
            HtmlDocument doc = p.Parse( rawProperty.Value );

            // Get images
            HtmlNodeCollection col = doc.Nodes.FindByName( "img" );
            col.Add( doc.Nodes.FindByName( "a", true ) );

            // Find the image reference
            HtmlAttribute attr = null;
            for( int i = 0; i < col.Count; i++ ) {
                if( col[i] is HtmlElement ) {
                    HtmlElement el = ( HtmlElement ) col[i];

                    // Image import
                    if( el.ToString().Contains( "QuasaRoHandler.aspx" ) ) {
                        if( el.ToString().Contains( "QuasaRoHandler.aspx?exp=" ) ) {
                            break;
                        }

                        if( el.Attributes["href"] != null && el.Attributes["href"].Value != null )
                            attr = el.Attributes["href"];
                        else if( el.Attributes["src"] != null && el.Attributes["src"].Value != null )
                            attr = el.Attributes["src"];
                    }
                }
            }
            if( attr != null ) {
                UrlBuilder ub = UrlBuilder.ParseUrl( attr.Value );
                // Only an existing positive format id is replaced. A reference with zero or less
                // keeps exporting the original file and gains no format.
                if( ub.ConversionFormatId > 0 ) {
                    ub.ConversionFormatId = formatId;
                    attr.Value = ub.ToString();
                    rawProperty.Value = doc.HTML;
                    return rawProperty;
                }
            }

            return rawProperty;
        }


        #endregion
        /// <summary>
        /// Retruns an HtmlNodeCollection containing a list of img and a nodes
        /// </summary>
        /// <param name="html">Html code</param>
        /// <returns>HtmlNodeCollection containing a list of img and a nodes</returns>
        private HtmlNodeCollection GetNodeList( string html ) {
            HtmlParser p = new HtmlDomainTreeParser( false, false );
            HtmlDocument doc = p.Parse( html );

            // Get images
            HtmlNodeCollection col = doc.Nodes.FindByName( "img" );
            // img nodes come before a nodes in the result, so callers match images before links.
            col.Add( doc.Nodes.FindByName( "a", true ) );

            // The parsed document is not kept, so edits callers make to these nodes never reach
            // the property value.
            return col;
        }
    }
}
