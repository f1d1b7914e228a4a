/*
 * Edits an image list property inside the page edit form: the property's number is the id of an
 * image list whose column count, thumbnail mode, selected metadata and selected images are held by
 * the image bank's data store. CreateChildControls, in edit mode only, loads that list, builds the
 * editor's HTML, hidden inputs and a client script object, and hooks SavingPage and SavedPage to
 * the global page save and create events. On save, SavingPage reads the posted inputs, stores the
 * list through UpdateImageList and writes the returned id back into the property. SavedPage then
 * links the list to the saved page, and OnUnload removes all four handlers.
 */
namespace ImageStoreNET
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using EPiServer.Web.PropertyControls;
    using Se.AlteTec.Web;

    public class PropertyImageListControl : PropertyNumberControl
    {
        /// <summary>
        /// Used twice: as the key that keeps the ImageList.js include to one per page, and as the
        /// name of the script constructor that is called for each control.
        /// </summary>
        public static string CID = "ImageStoreNet_PropertyImageList";
        #region private variables
        private TextBox tb_nrOfCols;    // no of cols with images
        private TextBox tb_nrOfRows;    // no of rows with images
        /// <summary>
        /// Its ID is the property name, so ApplyEditChanges reads the property value back from the
        /// posted form under that name.
        /// </summary>
        private HtmlInputHidden hi_propertyId;  // hidden control that holds current propertyId
        /// <summary>
        /// Holds a comma-separated list of metadata ids, which SavingPage parses and stores.
        /// </summary>
        private HtmlInputHidden hi_selectedMetaData; // hidden input with selected frames
        /// <summary>
        /// Holds a comma-separated list of image ids, which SavingPage parses and stores.
        /// </summary>
        private HtmlInputHidden hi_selectedImages; // hidden input with selected frames
        /// <summary>
        /// Holds the thumbnail mode as text (0, 1 or 2, matching the radio button values);
        /// SavingPage reads this input, not the radio group.
        /// </summary>
        private HtmlInputHidden hi_viewThumbnail;   // hidden input with thumbnail information
        /// <summary>
        /// Lazily filled by EPiBasePath; null means not yet computed.
        /// </summary>
        private string _ePiBasePath = null;
        private string _currentUICultureName;
        #endregion //private variables

        #region private properties
        /// <summary>
        /// Root directory with a guaranteed trailing slash, computed once per control; for example
        /// "/cms" becomes "/cms/", and a null root becomes "/".
        /// </summary>
        private string EPiBasePath
        {
            get
            {
                if (_ePiBasePath == null) 
                {
                    _ePiBasePath = Classes.Data.DataFactory.Instance.IConfig.RootDir();
                    if (_ePiBasePath == null) 
                    {
                        _ePiBasePath = "/";
                    } 
                    else if (!_ePiBasePath.EndsWith("/")) 
                    {
                        _ePiBasePath += "/";
                    }
                }
                return _ePiBasePath;
            }
        }

        #endregion //private properties

        protected void InitializeData(EPiServer.Core.PropertyDataCollection properties)
        {
            int id = ((EPiServer.Core.PropertyNumber)this.PropertyData).Number;
        }		

        /// <summary>
        /// called by EPiServer when editing a page
        /// Store currently selected property values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SavingPage(object sender, EPiServer.PageEventArgs e)
        {
            // Defaults kept when parsing fails: 3 columns, 0 rows, thumbnail mode 1 (the value of
            // the small radio button).
            int nrOfCols = 3;
            int nrOfRows = 0;
            int viewThumbnailType = 1;

            // The event may carry no PageData, so one is built from the page link; only its
            // PageLink is used below.
            EPiServer.Core.PageData page = e.Page;
            if (page == null)
                page = new EPiServer.Core.PageData(e.PageLink);

            // Unparsable or empty text leaves the default above in place, because the exception is
            // swallowed.
            try
            {
                nrOfCols = Int32.Parse(this.tb_nrOfCols.Text);
            }
            catch (Exception ) { }

            try
            {
                nrOfRows = Int32.Parse(this.tb_nrOfRows.Text);
            }
            catch (Exception ) { }

            try
            {
                viewThumbnailType = Int32.Parse(this.hi_viewThumbnail.Value);
            }
            catch (Exception ) { }
            

            // A failure while storing is passed on, so the page is not saved as if its image list
            // had been stored.
            try
            {
                // The current property number is passed by ref; UpdateImageList may replace it,
                // for example with a new id when the property had none.
                int id = ((EPiServer.Core.PropertyNumber)this.PropertyData).Number;

                // When UpdateImageList returns false, nothing else is stored and the property
                // number is left unchanged.
                if (Classes.Data.DataFactory.Instance.UpdateImageList(page.PageLink.ID, -1, this.PropertyData.PageDefinitionID, ref id, nrOfCols, nrOfRows, viewThumbnailType))
                {
                    ((EPiServer.Core.PropertyNumber)this.PropertyData).Number = id;

                    // An empty hidden value splits into one empty entry, so SetSelectedMetaData
                    // then receives the array [-1].
                    string selectedFrameArr = this.hi_selectedMetaData.Value;
                    string[] selItems = selectedFrameArr.Split(new Char [] {','});

                    // convert to id
                    int[] propertyIds = new int[selItems.Length];
                    // Empty and unparsable entries become -1 while keeping their position; for
                    // example "4,,x,7" yields [4, -1, -1, 7].
                    for (int i=0; i<selItems.Length; i++)
                    {
                        propertyIds[i] = -1;
                        if (selItems[i] != null && selItems[i].Length > 0)
                        {
                            try
                            {
                                int selId = Int32.Parse(selItems[i]);
                                propertyIds[i] = selId;
                            }
                            catch (Exception ) { }
                        }
                    }
                    // Uses the id that may have been replaced by UpdateImageList, so selections go
                    // to the list the property now points at.
                    Classes.Data.DataFactory.Instance.SetSelectedMetaData(id, propertyIds);

                    selectedFrameArr = this.hi_selectedImages.Value;
                    selItems = selectedFrameArr.Split(new Char [] {','});

                    // convert to id
                    int[] images = new int[selItems.Length];
                    // Same conversion as for the metadata ids: each entry is parsed and failures
                    // become -1.
                    for (int i=0; i<selItems.Length; i++)
                    {
                        images[i] = -1;
                        if (selItems[i] != null && selItems[i].Length > 0)
                        {
                            try
                            {
                                int selId = Int32.Parse(selItems[i]);
                                images[i] = selId;
                            }
                            catch (Exception ) { }
                        }
                    }
                    Classes.Data.DataFactory.Instance.SetSelectedImages(id, images);
                }
            }
            catch (Exception ) { throw; }
        }

        /// <summary>
        /// Handles both SavedPage and CreatedPage; it runs after the store, so it uses the page
        /// link and WorkPageID of the saved page.
        /// </summary>
        void SavedPage(object sender, EPiServer.PageEventArgs e)
        {
            EPiServer.Core.PageData page = e.Page;
            if (page == null)
                page = new EPiServer.Core.PageData(e.PageLink);

			// Links the list with the id now in the property, which SavingPage may have just set.
			Classes.Data.DataFactory.Instance.SetImageListPageIDs(((EPiServer.Core.PropertyNumber)this.PropertyData).Number, page.PageLink.ID, page.WorkPageID);        
        }


        /// <summary>
        /// Cached after the first non-empty result; an empty or null answer is asked for again on
        /// each access.
        /// </summary>
        public virtual string CurrentUICultureName
        {
            get
            {
                if (string.IsNullOrEmpty(_currentUICultureName))
                {
                    _currentUICultureName = Classes.Data.DataFactory.Instance.ISecurity.GetCurrentUserLanguage();
                }
                return _currentUICultureName;
            }
        }

        #region public overrides


		/// <summary>
		/// Sets the property from the posted hidden input, which CreateChildControls filled with
		/// the current number; SavingPage can later overwrite that number with the id from
		/// UpdateImageList.
		/// </summary>
		public override void ApplyEditChanges()
        {            
            this.SetValue(this.hi_propertyId.Value);
        }
        #endregion //public overrides

        #region protected overrides
        /// <summary>
        /// Creates the child controls for the image list editor
        /// </summary>
        protected override void CreateChildControls()
        {
            // In view mode no controls are built and no save handlers are registered, so saving
            // only acts on lists rendered for editing.
            if (this.RenderType != EPiServer.Core.RenderType.Edit) 
            {
                return;
            }


            // The handlers are attached to the shared DataFactory instance, so they run for any
            // page saved or created while they are attached; OnUnload removes them. Creating and
            // saving share the same two handlers.
            EPiServer.DataFactory.Instance.SavingPage += new EPiServer.PageEventHandler(SavingPage);
            EPiServer.DataFactory.Instance.SavedPage += new EPiServer.PageEventHandler(SavedPage);
            EPiServer.DataFactory.Instance.CreatingPage += new EPiServer.PageEventHandler(SavingPage);
            EPiServer.DataFactory.Instance.CreatedPage += new EPiServer.PageEventHandler(SavedPage);


            // The host page is needed to register the shared script include further down.
            EPiServer.PageBase page = (EPiServer.PageBase)this.Parent.Page;
            // An id of zero or less means the property has no stored image list yet.
            int id = ((EPiServer.Core.PropertyNumber)this.PropertyData).Number;
            int nrOfCols, nrOfRows;
            byte viewThumbnailType;

            Classes.Data.DataFactory.Instance.GetImageList(id, out nrOfCols, out nrOfRows, out viewThumbnailType);
            // Removals below are made on the list returned by Clone, not on
            // DataFactory.Instance.MetaData itself.
            Classes.Data.MetaDataList allMetaDataList = Classes.Data.DataFactory.Instance.MetaData.Clone;
            Classes.Data.MetaDataList selMetaDataList = new Classes.Data.MetaDataList();

            Classes.Data.DataFactory.Instance.GetSelectedMetaData(id, selMetaDataList);

            // remove selected frames from list of avaliable frames
            foreach (Classes.Data.MetaData m in selMetaDataList)
            {
                // Leaves in the available list only the metadata that is not already selected.
                allMetaDataList.Remove(m);
            }

            
            Classes.Data.DataObjectList dol = new Classes.Data.DataObjectList();
            // Fills dol with the images already stored for this list.
            Classes.Data.DataFactory.Instance.GetImageListImages(id, dol);

            this.hi_propertyId = new HtmlInputHidden();
            this.hi_propertyId.ID = this.PropertyData.Name;
            // The hidden value starts as the current property number, which ApplyEditChanges reads
            // back on post.
            this.hi_propertyId.Value = "" + ((EPiServer.Core.PropertyNumber)this.PropertyData).Number;
            Controls.Add(this.hi_propertyId);

            this.hi_selectedMetaData = new HtmlInputHidden();
            this.hi_selectedMetaData.ID = "hi_selectedMetaData";
            // Starts empty; the client script is given its id and fills it.
            this.hi_selectedMetaData.Value = "";
            Controls.Add(this.hi_selectedMetaData);

            this.hi_selectedImages = new HtmlInputHidden();
            this.hi_selectedImages.ID = "hi_selectedImages";
            this.hi_selectedImages.Value = "";
            Controls.Add(this.hi_selectedImages);

            this.hi_viewThumbnail = new HtmlInputHidden();
            this.hi_viewThumbnail.ID = "hi_viewThumbnail";
            // Starts from the stored thumbnail mode, so an untouched form posts the same mode
            // back.
            this.hi_viewThumbnail.Value = "" + viewThumbnailType;
            Controls.Add(this.hi_viewThumbnail);

            // On a post before the list has an id, the selections are read back from the request
            // so they are shown again. The inputs were already added to Controls, so their Name
            // carries the same naming prefix as the posted form.
            if (id <= 0)
            {
                // new image slideshow

                // get selected frames from request
                if (this.Page.Request[this.hi_selectedImages.Name] != null)
                {
                    // For example "12,15" gives the ids 12 and 15; an unparsable entry fails in
                    // Int32.Parse and the empty catch skips it.
                    string[] selItems = this.Page.Request[this.hi_selectedImages.Name].Split(new Char [] {','} );

                    foreach (string i in selItems)
                    {
                        try
                        {
                            int propId = Int32.Parse(i);
                            // Ids already present in dol are not added again, so repeated ids give
                            // one entry.
                            Classes.Data.DataObject m = dol.GetDataObjectById(propId);


                            if (m == null)
                            {
                                // Only images that the data store can resolve are added.
                                Classes.Data.DataFactory.Instance.GetDataObject(propId, out m);
                                if (m != null)
                                {
                                    dol.Add(m);
                                }
                            }
                        }
                        catch { }
                    }
                }
                if (this.Page.Request[this.hi_selectedMetaData.Name] != null)
                {
                    string[] selItems = this.Page.Request[this.hi_selectedMetaData.Name].Split(new Char [] {','} );

                    foreach (string i in selItems)
                    {
                        try
                        {
                            int propId = Int32.Parse(i);
                            // An entry that cannot be resolved here ends in the empty catch and is
                            // skipped.
                            Classes.Data.MetaData m = allMetaDataList.GetMetaDataByMetaDataId(propId);

                            string name = m.Name;

                            if (name != null)
                            {
                                // found allMetaDataList list
                                allMetaDataList.Remove(m);
                                m = Classes.Data.DataFactory.Instance.MetaData.GetMetaDataByMetaDataId(propId);
								if (m != null)
								{
									selMetaDataList.Add(m);
								}
                            }
                        }
                        catch { }
                    }
                }
            }

    
			// The markup opens with closing tags, so it closes the cell and row the host form
			// opened and adds a full-width row holding the editor table.
			this.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\"><table border=\"0\" width=\"500\"><tr><td colspan=\"4\"><hr></td></tr><tr><td valign=\"top\"><table><tr><td class=\"EP-tableCaptionCell\"><span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/NumOfColumnsCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/NumOfColumns") + "</span></td><td colspan=\"2\">"));
            this.tb_nrOfCols = new TextBox();
            this.tb_nrOfCols.ID = "tb_nrOfCols";
            this.tb_nrOfCols.Style.Add("width", "140");
            this.tb_nrOfCols.Text = "" + nrOfCols;
            // Sets both the Text and the raw value attribute to the column count.
            this.tb_nrOfCols.Attributes.Add("value", "" + nrOfCols);
            this.tb_nrOfCols.CssClass = "EPEdit-inputNumber";
            Controls.Add(tb_nrOfCols);
            
            // The validator is tied to the column text box by its ID.
            EPiServer.Web.WebControls.ParseValidator nrOfColsValidator = new EPiServer.Web.WebControls.ParseValidator();
            nrOfColsValidator.ControlToValidate = this.tb_nrOfCols.ID;
            Controls.Add(nrOfColsValidator);

            Controls.Add(new LiteralControl("</td></tr>"));

            Controls.Add( new LiteralControl( "<tr><td class=\"EP-tableCaptionCell\"><span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNail") + "</span></td><td colspan=\"2\" class=\"EP-tableCaptionCell\">" ));

            
            HtmlInputRadioButton rb_small = new HtmlInputRadioButton();
            rb_small.ID = "rb_small";
            // All three radio buttons share this Name, so the browser lets only one be checked;
            // their values 1, 2 and 0 match the stored thumbnail mode.
            rb_small.Name = this.ClientID + "_thumbnail";
            rb_small.Value = "1";
            // Checked only when the stored mode equals this button's value; any other mode leaves
            // all three unchecked.
            rb_small.Checked = (viewThumbnailType == 1);
            Controls.Add(rb_small);
            Controls.Add( new LiteralControl( "<span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailSmallCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailSmall") + "</span> "));

            HtmlInputRadioButton rb_large = new HtmlInputRadioButton();
            rb_large.ID = "rb_large";
            rb_large.Name = this.ClientID + "_thumbnail";
            rb_large.Value = "2";
            rb_large.Checked = (viewThumbnailType == 2);
            Controls.Add(rb_large);
            Controls.Add( new LiteralControl( "<span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailLargeCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailLarge") + "</span> "));

            
            HtmlInputRadioButton rb_none = new HtmlInputRadioButton();
            rb_none.ID = "rb_none";
            rb_none.Name = this.ClientID + "_thumbnail";
            rb_none.Value = "0";
            rb_none.Checked = (viewThumbnailType == 0);
            Controls.Add(rb_none);
            Controls.Add( new LiteralControl( "<span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailNoneCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ThumbNailNone") + "</span> "));

            Controls.Add( new LiteralControl( "</td></tr>"));

            Controls.Add( new LiteralControl( "<tr><td class=\"EP-tableCaptionCell\"><span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/MetaDataAvailableCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/MetaDataAvailable") + "</span></td><td></td><td class=\"EP-tableCaptionCell\"><span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/MetaDataSelectedCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/MetaDataSelected") + "</span></td></tr>"));
            this.Controls.Add( new LiteralControl( "<tr><td class=\"EP-tableCaptionCell\">" ));
            ListBox li_avaliableMetaData = new ListBox();
            li_avaliableMetaData.ID = "li_avaliableMetaData";
            li_avaliableMetaData.SelectionMode = ListSelectionMode.Multiple;
            li_avaliableMetaData.Rows = 5;
            li_avaliableMetaData.Style.Add( "width", "120px" );

            // The available list shows Name, while the selected list below shows TranslatedName.
            foreach ( Classes.Data.MetaData m in allMetaDataList)
            {
                li_avaliableMetaData.Items.Add( new ListItem( m.Name, "" + m.MetaDataId ) );
            }

            Controls.Add(li_avaliableMetaData);

            

            this.Controls.Add( new LiteralControl( "</td><td class=\"EP-tableCaptionCell\">" ));
            // The add and remove buttons get no server handlers here; only their client ids are
            // passed to the script object below.
            HtmlInputButton hb_add = new HtmlInputButton();
            hb_add.ID = "bu_add";
            hb_add.Value = ">";
            hb_add.Attributes.Add("title", Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/MetaDataAdd"));
            HtmlInputButton hb_remove = new HtmlInputButton();
            hb_remove.Value = "<";
            hb_remove.Attributes.Add( "title", Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/MetaDataRemove"));
            hb_remove.ID = "bu_remove";

            this.Controls.Add(hb_add);
            this.Controls.Add( new LiteralControl( "<br>" ));
            this.Controls.Add(hb_remove);

            this.Controls.Add( new LiteralControl( "</td><td class=\"EP-tableCaptionCell\">" ));

            HtmlSelect hs_selectedMetaData = new HtmlSelect();
            hs_selectedMetaData.ID = "hs_selectedMetaData";
            hs_selectedMetaData.Multiple=true;
            hs_selectedMetaData.Size=5;
            hs_selectedMetaData.Style.Add( "width", "120px" );
            // Filled with the stored selections plus, for a new list, the ones read back from the
            // request.
            foreach (Classes.Data.MetaData m in selMetaDataList)
            {
                hs_selectedMetaData.Items.Add( new ListItem(m.TranslatedName, "" + m.MetaDataId) );
            }

            Controls.Add( hs_selectedMetaData );


            Controls.Add( new LiteralControl( "</td></tr><tr><td colspan=\"3\" class=\"EP-tableCaptionCell\"><span title=\"" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ImagesSelectedCaption") + "\" style=\"cursor: default;\">" + Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ImagesSelected") + "</span></td></tr><tr><td colspan=\"3\" class=\"EP-tableCaptionCell\">"));
            HtmlSelect hs_images = new HtmlSelect();
            hs_images.ID = "hs_images";
            
            hs_images.Size = 9;
            hs_images.Multiple=true;
            hs_images.Style.Add( "width", "265px" );
            
            Controls.Add( hs_images );
            Controls.Add( new LiteralControl( "<br>" ));
            
            // The list is emptied before filling, so only the entries from dol are shown.
            hs_images.Items.Clear();
            for (int i=0; dol != null && i<dol.Count; i++)
            {
                // Each label is the album name and the default metadata value joined by a slash,
                // and each value is the image id.
                string name = dol[i].TranslatedAlbumName + "/" + dol[i].MetaDataDefaultValue;
                string val = "" + dol[i].Id;

                hs_images.Items.Add( new ListItem(name, val) );
            }

            HtmlInputButton hb_addImage = new HtmlInputButton();
            hb_addImage.ID = "bu_addImage";
            hb_addImage.Value = Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ImageAdd");
            hb_addImage.Attributes.Add("title", Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ImageAddCaption"));

            Controls.Add(hb_addImage);

            HtmlInputButton hb_removeImage = new HtmlInputButton();
            hb_removeImage.ID = "bu_removeImage";
            hb_removeImage.Value = Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ImageRemove");
            hb_removeImage.Attributes.Add("title", Classes.TranslateClass.Translate("/ImageStoreEPi/Edit/ImageList/ImageRemoveCaption"));
            Controls.Add(hb_removeImage);
            Controls.Add( new LiteralControl( "</td></tr>"));

            Controls.Add( new LiteralControl( "</table></td><td style=\"width:100%\" valign=\"top\">" ));
            HtmlImage img_preview = new HtmlImage();
            img_preview.ID = "img_preview";
            // Hidden at first and given no source.
            img_preview.Style.Add( "display", "none" );
            img_preview.Src="";
            Controls.Add(img_preview);
            // The markup ends with an open row and cell, for the host form to close.
            Controls.Add( new LiteralControl( "</td></tr><tr><td></td></tr></table></td></tr><tr><td>" ));

			// Registered with the host page obtained above.
			JScriptUtil.RegisterClientScriptIncludeBlock(typeof(Se.AlteTec.Web.JScript.Functions), page);
			// The ImageList.js include is emitted once per page even when several image list
			// properties are edited on it.
			if (!this.Page.ClientScript.IsClientScriptBlockRegistered(CID))
			{
				Page.ClientScript.RegisterClientScriptBlock(typeof(PropertyImageListControl), CID, "<script type=\"text/javascript\" src='" + Classes.Data.DataFactory.Instance.IConfig.RootDir() + "ImageStoreNet/Scripts/ImageList.js'></script>");
			}

			// This DialogManager.js include has no registration check, so it is emitted again for
			// each control.
			string jsInclude = "<script src='" + ImageStoreNET.Classes.Data.DataFactory.Instance.IConfig.RootDir() + "ImageStoreNet/Scripts/DialogManager.js' type='text/javascript'></script>";

            // Creates the client object for this control; the arguments are positional, so
            // changing their order here needs the same change in the script constructor. Each id
            // is passed through GetStringParameterAsJScript.
            jsInclude +=
			"<script type=\"text/javascript\">new " + CID + "(" +
            JScriptUtil.GetStringParameterAsJScript(this.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(li_avaliableMetaData.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hs_selectedMetaData.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hi_selectedMetaData.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hi_selectedImages.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hs_images.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hb_addImage.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hb_removeImage.ClientID) + "," +
            JScriptUtil.GetStringParameterAsJScript(hb_add.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(hb_remove.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(img_preview.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(hi_viewThumbnail.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(rb_small.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(rb_large.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(rb_none.ClientID) + ","
            + JScriptUtil.GetStringParameterAsJScript(this.EPiBasePath) + ","
            + JScriptUtil.GetStringParameterAsJScript(this.CurrentUICultureName) + ");"
            + "</Script>";
		
			// Added after all the controls above, so the script tag renders after the elements it
			// refers to.
			Controls.Add(new LiteralControl(jsInclude));
            
            // For a new list, the posted thumbnail mode and column count replace the values loaded
            // from the store, so a re-render keeps what was entered.
            if (id <= 0)
            {
                // new image slideshow

                // get selected frames from request
                if (this.Page.Request[this.hi_viewThumbnail.Name] != null)
                {
                    this.hi_viewThumbnail.Value = this.Page.Request[this.hi_viewThumbnail.Name];
                }
                // The text box is looked up by UniqueID, which is its name in the posted form.
                if (this.Page.Request[this.tb_nrOfCols.UniqueID] != null)
                {
                    this.tb_nrOfCols.Text = this.Page.Request[this.tb_nrOfCols.UniqueID];
                }
            }
        }

        /// <summary>
        /// Drops the save handlers at the end of the request, so that this control does not act on
        /// later saves of other pages.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            // Each removal builds a new delegate, which compares equal to the one added for the
            // same method on this instance, so the handler registered in CreateChildControls is
            // removed.
            EPiServer.DataFactory.Instance.SavingPage -= new EPiServer.PageEventHandler(SavingPage);
            EPiServer.DataFactory.Instance.SavedPage -= new EPiServer.PageEventHandler(SavedPage);
            EPiServer.DataFactory.Instance.CreatingPage -= new EPiServer.PageEventHandler(SavingPage);
            EPiServer.DataFactory.Instance.CreatedPage -= new EPiServer.PageEventHandler(SavedPage);
            base.OnUnload(e);
        }
        #endregion //protected overrides

    }
}
