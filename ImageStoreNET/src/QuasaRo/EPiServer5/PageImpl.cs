using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ImageStoreNET.CMS.EPiServerInterfaces;
using ImageStoreNET.Developer;

namespace QuasaRo.EPiServer5 {
    public class PageImpl : IPage {
        /// <summary>
        /// Gets the current page id.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns></returns>
        public int GetCurrentPageId( Page page ) {
            // The cast throws InvalidCastException unless the page derives from
            // EPiServer.PageBase.
            EPiServer.PageBase basePage = ( EPiServer.PageBase ) page;
            EPiServer.Core.PageData currentPageData = basePage.CurrentPage;

            return currentPageData.PageLink.ID;
        }
        /// <summary>
        /// Gets the work page id.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns></returns>
        public int GetWorkPageId( Page page ) {
            EPiServer.PageBase basePage = ( EPiServer.PageBase ) page;
            EPiServer.Core.PageData currentPageData = basePage.CurrentPage;

            // Can be 0; ImageListProperty then looks up the published work page id in that case.
            return currentPageData.WorkPageID;
        }
        /// <summary>
        /// Publishes the page data without access checks.
        /// </summary>
        /// <param name="pd">The pd.</param>
        public void SavePageNoAccess( EPiServer.Core.PageData pd ) {
            // Publishes with AccessLevel.NoAccess, so the save skips the current user's rights and
            // goes live at once.
            EPiServer.DataFactory.Instance.Save( pd, EPiServer.DataAccess.SaveAction.Publish,
                EPiServer.Security.AccessLevel.NoAccess );
        }
        /// <summary>
        /// Gets the page with no access.
        /// </summary>
        /// <param name="pr">The pr.</param>
        /// <returns></returns>
        public EPiServer.Core.PageData GetPageNoAccess( EPiServer.Core.PageReference pr ) {
            return EPiServer.DataFactory.Instance.GetPage( pr, EPiServer.Security.AccessLevel.NoAccess );
        }
        /// <summary>
        /// Returns 0 if property was not found
        /// </summary>
        public int GetIntValue( Page page, string property ) {
            EPiServer.PageBase basePage = ( EPiServer.PageBase ) page;
            EPiServer.Core.PageData currentPageData = basePage.CurrentPage;

            // A missing property or one of another type both end in the 0 below, so callers cannot
            // tell them from a stored 0.
            EPiServer.Core.PropertyNumber number = currentPageData.Property[property] as EPiServer.Core.PropertyNumber;
            if( number != null && number.Value != null ) {
                return ( int ) number.Value;
            }


            return 0;
        }
        /// <summary>
        /// Gets the page definition ID.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        public int GetPageDefinitionID( Page page, string property ) {
            EPiServer.PageBase basePage = ( EPiServer.PageBase ) page;
            EPiServer.Core.PageData currentPageData = basePage.CurrentPage;

            EPiServer.Core.PropertyNumber number = currentPageData.Property[property] as EPiServer.Core.PropertyNumber;
            // Unlike GetIntValue this does not require a value, so an empty number property still
            // yields its definition id.
            if( number != null ) {
                return number.PageDefinitionID;
            }

            return 0;
        }

        /// <summary>
        /// Gets the album id and filename from an id
        /// </summary>
        /// <param name="fileId">The file id.</param>
        /// <returns></returns>
        public string GetAlbumAndName( int fileId ) {
            // Reads with IgnoreAccess so the label is built even for files the current user may
            // not see.
            ImageStoreNET.Developer.Core.IVFileData fileData = IVDataFactory.GetFile( fileId, ImageStoreNET.Developer.Security.IVAccessLevel.IgnoreAccess );
            if( fileData != null ) {
                // Gives "album/title [id]", e.g. "Press/Logo [42]"; null means the file was not
                // found.
                return fileData.AlbumName + "/" + fileData.Title + " [" + fileData.Id + "]";
            }
            return null;
        }
    }
}
