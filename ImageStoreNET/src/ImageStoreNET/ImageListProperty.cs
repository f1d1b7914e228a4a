using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using ImageStoreNET.Classes;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Handlers;
using ImageStoreNET.Classes.Util;
using EPiServer;
using EPiServer.Core;
using DataFactory = ImageStoreNET.Classes.Data.DataFactory;

namespace ImageStoreNET {
    /// <summary>
    /// EPi Interface to ImageStore, handling image lists
    /// </summary>
    [Obsolete( "Implement migration strategy for this property" )]
    public class ImageListProperty : EPiServer.Web.WebControls.Property {

        #region Methods

        private void Page_Load( object sender, System.EventArgs e ) {
        }

        /// <summary>
        /// Do the actual build and linking at this point
        /// </summary>
        protected override void CreateChildControls() {
            this.Controls.Clear();

            // Get the current EPi page
            EPiServer.PageBase basePage = ( EPiServer.PageBase ) this.Page;
            PageData currentPageEPi = basePage.CurrentPage;
            int pageId = currentPageEPi.PageLink.ID;
            int workPageId = currentPageEPi.WorkPageID;

            // 0 here stands for no work page, so the published version's work page id is looked up
            // and used.
            if( workPageId == 0 ) {
                DataFactory.Instance.GetPublishedWorkPageId( pageId, ref workPageId );
            }

            int rows, imgPerRow, pageDefinitionId;
            byte optionValue;

            int imageListID;
            // A missing or empty property gives list id 0, which GetImageList then decides whether
            // to show.
            PropertyNumber sourcepn = currentPageEPi.Property[PropertyName] as PropertyNumber;
            if( sourcepn != null && sourcepn.Value != null ) {
                pageDefinitionId = sourcepn.PageDefinitionID;
                imageListID = ( int ) sourcepn.Value;
            } else {
                imageListID = 0;
            }

            DataObjectList list = new DataObjectList();
            MetaDataList metaList = new MetaDataList();

            // Get the options of this image list; the editor's number of columns is the number of
            // images per row.
            bool listIsStored = DataFactory.Instance.GetImageList( imageListID, out imgPerRow, out rows, out optionValue );

            // Get the images for this image list
            if( listIsStored ) {
                DataFactory.Instance.GetImageListImages( imageListID, list, true );

                // Get the global meta data selections for this page
                DataFactory.Instance.GetSelectedMetaData( imageListID, metaList );

                // Create a table and add it to the control tree
                HtmlTable tbl = new HtmlTable();
                tbl.Border = 0;
                tbl.CellPadding = 2;

                HtmlTableRow tr = new HtmlTableRow();
                tbl.Controls.Add( tr );

                for( int i = 0; list != null && i < list.Count; i++ ) {
                    string imgUrl;
                    // Option 2 uses big thumbnails, every other value small ones.
                    if( optionValue == 2 ) {
                        imgUrl = UrlFactory.GetBigThumbnailUrl( list[i].Id );
                    } else {
                        imgUrl = UrlFactory.GetSmallThumbnailUrl( list[i].Id );
                    }

                    // New row? A list with no number of columns keeps all images in one row.
                    if( i != 0 && imgPerRow > 0 && i % imgPerRow == 0 ) {
                        HtmlTableRow spacerRow = new HtmlTableRow();
                        HtmlTableCell spacerCell = new HtmlTableCell();
                        // Options 1 and 2 give each image a picture cell and a metadata cell, so
                        // the spacer row spans twice the width.
                        if( optionValue == 1 || optionValue == 2 )
                            spacerCell.ColSpan = imgPerRow * 2;
                        else
                            spacerCell.ColSpan = imgPerRow;
                        spacerCell.InnerHtml = "&nbsp;";
                        spacerRow.Controls.Add( spacerCell );
                        tbl.Controls.Add( spacerRow );

                        tr = new HtmlTableRow();
                        tbl.Controls.Add( tr );
                    }

                    string link = UrlFactory.GetDownloadUrl( list[i].Id );

                    // Any option other than 1 or 2 renders metadata only, with no thumbnail cell.
                    if( optionValue == 1 || optionValue == 2 ) {
                        HtmlTableCell imageCell = new HtmlTableCell();
                        imageCell.VAlign = "top";
                        imageCell.Align = "center";
                        imageCell.InnerHtml = "<a href='" + link + "' target='_blank'><img src='" + imgUrl + "' border='0'></a>";
                        tr.Controls.Add( imageCell );
                    }

                    // Add meta data options
                    HtmlTable subTbl = new HtmlTable();
                    subTbl.CellPadding = 0;
                    subTbl.CellSpacing = 1;
                    subTbl.Border = 0;
                    subTbl.Height = "100%";

                    HtmlTableRow subtr;
                    HtmlTableCell subtd1, subtd2;

                    foreach( MetaData mdRow in metaList ) {
                        subtr = new HtmlTableRow();
                        subtd1 = new HtmlTableCell();
                        subtd2 = new HtmlTableCell();

                        subtd1.VAlign = "top";
                        subtd2.VAlign = "top";
                        // Names and values are HTML encoded because they come from user-edited
                        // metadata.
                        subtd1.InnerHtml = "<b>" + HttpUtility.HtmlEncode( mdRow.TranslatedName ) + ":</b>&nbsp;";

                        // An image lacking a selected metadata field still gets its row, with a
                        // blank value, so rows stay aligned.
                        MetaData currentRowData = list[i].MetaData.GetMetaDataByMetaDataId( mdRow.MetaDataId );
                        if( currentRowData != null && currentRowData.Value != null ) {
                            subtd2.InnerHtml = HttpUtility.HtmlEncode( currentRowData.Value );
                        } else {
                            subtd2.InnerHtml = "&nbsp;";
                        }
                        subtr.Controls.Add( subtd1 );
                        subtr.Controls.Add( subtd2 );
                        subTbl.Controls.Add( subtr );
                    }

                    // Create the link
                    subtr = new HtmlTableRow();
                    subtd1 = new HtmlTableCell();
                    subtd1.ColSpan = 2;
                    subtd1.InnerHtml = "<br><a href='" + link + "' target='_blank'>" + TranslateClass.Translate( "/ImageStoreEPi/Application/ShowImage/DownloadLink" ) + " >></a>";
                    subtr.Controls.Add( subtd1 );
                    subTbl.Controls.Add( subtr );

                    // Add the sub table to the columnTable          
                    HtmlTableCell metaDataCell = new HtmlTableCell();
                    metaDataCell.VAlign = "top";
                    metaDataCell.Controls.Add( subTbl );
                    tr.Controls.Add( metaDataCell );

                    // Add sapace between the images
                    HtmlTableCell spaceCell = new HtmlTableCell();
                    spaceCell.InnerHtml = "&nbsp;";
                    spaceCell.Width = "15";
                    tr.Controls.Add( spaceCell );
                }

                this.Controls.Add( tbl );
            }

            // Marking children created stops ASP.NET from running CreateChildControls again.
            base.ChildControlsCreated = true;
        }

        #endregion

        #region Web Form Designer generated code

        override protected void OnInit( EventArgs e ) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit( e );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.Load += new System.EventHandler( this.Page_Load );
        }

        #endregion
    }
}
