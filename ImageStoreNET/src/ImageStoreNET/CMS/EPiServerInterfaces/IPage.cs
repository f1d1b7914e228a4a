/*
 * Declares the page calls the image bank makes through a CMS adapter: ids and integer values read
 * from a Web Forms Page, PageData loaded or saved, and a file's album and name.
 */
using System.Web.UI;

namespace ImageStoreNET.CMS.EPiServerInterfaces
{
    /// <summary>
    /// The image bank's access to CMS pages (QuasaRo.EPiServer5.PageImpl); DataFactory.Instance.IPage.
    /// </summary>
    public interface IPage
    {
        int GetCurrentPageId(Page page);
        int GetWorkPageId(Page page);
        void SavePageNoAccess(EPiServer.Core.PageData pd);
        EPiServer.Core.PageData GetPageNoAccess(EPiServer.Core.PageReference pr);
        int GetIntValue(Page page, string property);
        int GetPageDefinitionID(Page page, string property);
        string GetAlbumAndName(int fileId);
    }
}
