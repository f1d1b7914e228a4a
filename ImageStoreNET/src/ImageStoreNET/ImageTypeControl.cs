/*
 * Edits and renders an EPiServer string property that stores an image reference as
 * "url~imageId~altText". In edit mode, CreateChildControls builds a table holding a hidden box
 * with the raw value, a preview image, an alt-text box and two buttons. It then emits script that
 * passes their client ids and settings to a client-side QuasaRoNet_ImageType object, and
 * ApplyEditChanges saves whatever the hidden box holds. In view mode it rewrites the stored url
 * with size, sharpening, aspect and format settings taken from the source control's attributes,
 * and writes one self-closing img tag. CropRatio, CurrentUICultureName and EPiBasePath are looked
 * up once and kept in fields.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Web.PropertyControls;
using ImageStoreNET.Classes;
using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Handlers;
using ImageStoreNET.Classes.Util;
using Se.AlteTec;
using Se.AlteTec.Web;
using Se.AlteTec.Web.HTMLElements;
using Se.AlteTec.Web.JScript;
using Page=System.Web.UI.Page;

namespace ImageStoreNET
{
    /// <summary>
    /// Custom EPi Datatype for ImageStore Control
    /// 
    /// Part of ImageStore.NET 3.0 Package
    /// </summary>
    public class ImageTypeControl : PropertyStringControl
    {
        /// <summary>
        /// Client ID
        /// </summary>
        public static string CID = "QuasaRoNet_ImageType";

        /// <summary>
        /// Hidden field holding value
        /// </summary>
        private TextBox hi_propertyData;

        /// <summary>
        /// Preview Image Control
        /// </summary>
        private HtmlImage previewImage;

        /// <summary>
        /// Alt text for image control
        /// </summary>
        private TextBox tb_altText;

        /// <summary>
        /// Invoking Select Image Dialog Button. 
        /// Text: Velj
        /// </summary>
        private HtmlInputButton bu_selectImage;

        /// <summary>
        /// Clear selection along with preview image # alt text
        /// Text: Inaktivera.
        /// </summary>
        private HtmlInputButton bu_clearSelection;

        /// <summary>
        /// Cropratio as string in format "w/h"
        /// </summary>
        private string _cropRatio;


        /// <summary>
        /// Cache path to EPiServer folder
        /// </summary>
        private string _ePiBasePath;

        /// <summary>
        /// Gets the current user interface culture name.
        /// </summary>
        /// <value>The name of the current current user interface culture name.</value>
        private string _currentUICultureName;

        /// <summary>
        /// Gets the cropratio defined on the page for this property.
        /// </summary>
        /// <value>The cropratio.</value>
        public virtual string CropRatio
        {
            // Reads the page id from the request's "id" parameter, loads that page and takes the
            // value of the property named after this one plus "___CropRatio". For example, a
            // property "MainImage" reads "MainImage___CropRatio". Any exception is swallowed and
            // leaves the value null, and a null result is looked up again on the next call.
            get
            {
                if (_cropRatio == null)
                {
                    try
                    {
                        if (_cropRatio == null)
                        {
                            string pageId = HttpContext.Current.Request["id"];

                            if (pageId != null)
                            {
                                int pageIdInt = StringUtil.ToInt(pageId);
                                // Only ids greater than zero lead to a page lookup.
                                if (pageIdInt > 0)
                                {
                                    PageReference curPage = new PageReference(pageIdInt);

                                    PageData pageData = EPiServer.DataFactory.Instance.GetPage(curPage);
                                    if (pageData != null)
                                    {
                                        // A property value that is not a string makes this cast
                                        // throw, and the catch below turns that into a null crop
                                        // ratio.
                                        _cropRatio =
                                            (string)
                                            pageData[PropertyData.Name + "___CropRatio"];
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return _cropRatio;
            }
        }

        /// <summary>
        /// Gets the current user interface culture name.
        /// </summary>
        /// <value>The name of the current current user interface culture name.</value>
        public virtual string CurrentUICultureName
        {
            get
            {
                // An empty language counts as missing, so it is fetched again on the next call.
                if (string.IsNullOrEmpty(_currentUICultureName))
                {
                    _currentUICultureName = DataFactory.Instance.ISecurity.GetCurrentUserLanguage();
                }
                return _currentUICultureName;
            }
        }



        /// <summary>
        /// Gets the EPi base path cached.
        /// </summary>
        /// <value>The EPi base path.</value>
        private string EPiBasePath
        {
            get
            {
                if (_ePiBasePath == null)
                {
                    // The root is made to end in '/', and a null root becomes "/", so the script
                    // paths below can append "ImageStoreNet/Scripts/..." directly; for example
                    // "/cms" becomes "/cms/".
                    _ePiBasePath = DataFactory.Instance.IConfig.RootDir();
                    if (_ePiBasePath == null)
                    {
                        _ePiBasePath = "/";
                    }
                    else if (!_ePiBasePath.EndsWith("/"))
                    {
                        _ePiBasePath = _ePiBasePath + "/";
                    }
                }
                return _ePiBasePath;
            }
        }




        /// <summary>
        /// Saves the current value in the form. (Overriden)
        /// </summary>
        public override void ApplyEditChanges()
        {
            // Saves only the raw text of the hidden box; the alt-text box is not read here.
            SetValue(hi_propertyData.Text);
        }

        /// <summary>
        /// Creates the child controls used in editmode.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The control's string form is split on '~'. For example "/img.png~42~Logo" gives url
            // "/img.png", id 42 and alt "Logo". An empty first part leaves url and alt null and id
            // 0, whatever follows.
            string[] valueParts = this.ToString().Split(new char[] {'~'});
            string url = null, altText = null;
            int imageId = 0;

            if (valueParts[0].Length > 0)
            {
                url = valueParts[0];
                if (valueParts.Length > 1)
                {
                    // Passes 0 as the fallback argument, and imageId starts at 0, so a missing id
                    // part keeps 0.
                    imageId = StringUtil.ToInt(valueParts[1], 0);
                }
                if (valueParts.Length > 2)
                {
                    altText = valueParts[2];
                }
            }
            // Edit mode builds the editing widgets; any other render type writes at most an image
            // tag.
            if (base.RenderType == RenderType.Edit)
            {
                Page parentPage = Parent.Page;

                // The hidden box is not displayed, takes the property name as its ID and starts
                // with the full raw value that ApplyEditChanges later stores.
                hi_propertyData = new TextBox();
                hi_propertyData.Style.Add("display", "none");
                hi_propertyData.ID = PropertyData.Name;

                hi_propertyData.Text = this.ToString();
                Controls.Add(hi_propertyData);

                // The first cell spans both rows and is as wide as the small thumbnail format.
                Controls.Add(
                    new LiteralControl(
                        "\r\n<table width='500' cellpadding='3'>\r\n\t<tr>\r\n\t\t<td rowspan='2' width='" +
                        DataFactory.Instance.SmallThumbnailFormat.Width + "'>"));

                previewImage = new HtmlImage();
                previewImage.ID = "img_" + PropertyData.Name;
                previewImage.Border = 0;
                previewImage.Alt = "";


                // With no url the preview shows the no-image placeholder. Otherwise the url gets
                // the EPiServer image scope when it parses, and is used unchanged when ParseUrl
                // returns null.
                if (url == null)
                {
                    previewImage.Src = DataFactory.NoImageUrl;
                }
                else
                {
                    UrlBuilder ub = UrlBuilder.ParseUrl(url);
                    if (ub != null)
                    {
                        ub.AddImageScope(ImageScopes.EpiServer);
                        url = ub.ToString();
                    }

                    previewImage.Src = url;

                    // The info text becomes the preview's alt only when a positive image id was
                    // stored; otherwise alt stays empty.
                    if (imageId > 0)
                    {
                        previewImage.Alt = TranslateClass.Translate("/ImageStoreEPi/Edit/InfoText");
                    }
                }
                previewImage.Style.Add("cursor", "hand");

                Controls.Add(previewImage);
                Controls.Add(
                    new LiteralControl(
                        "\r\n\t\t</td>\r\n\t\t<td width='1' valign='bottom'>\r\n\t\t\t<b><nobr>" +
                        TranslateClass.Translate("/ImageStoreEPi/Edit/ImageDesc") +
                        "&nbsp;&nbsp;</nobr></b>\r\n\t\t</td>\r\n\t\t<td valign='bottom'>"));

                tb_altText = new TextBox();
                tb_altText.ID = "tb_altText";
                tb_altText.Text = altText;
                tb_altText.Attributes.Add("size", "50");
                Controls.Add(tb_altText);

                Controls.Add(
                    new LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr>\r\n\t\t<td colspan='2' valign='top'>"));

                // The select and clear buttons get only ids and captions here; no server-side
                // handlers are attached, and their client ids are passed to the script below.
                bu_selectImage = new HtmlInputButton();
                bu_selectImage.ID = "bu_selectImage";
                bu_selectImage.Value = TranslateClass.Translate("/ImageStoreEPi/Edit/GetButton");
                Controls.Add(bu_selectImage);

                bu_clearSelection = new HtmlInputButton();
                bu_clearSelection.ID = "bu_clearSelection";
                bu_clearSelection.Value = TranslateClass.Translate("/ImageStoreEPi/Edit/DisableButton");
                Controls.Add(bu_clearSelection);

                // close the second table column, second row and the whole markup here!
                this.Controls.Add(new LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n</table>\r\n"));


                // Render client script
                JScriptUtil.RegisterClientScriptIncludeBlock(typeof (Functions), parentPage);
                // The editpanel.js include is registered once per page under the CID key, so
                // several image properties on one page share it.
                if (!Page.ClientScript.IsClientScriptBlockRegistered(CID))
                {
                    Page.ClientScript.RegisterClientScriptBlock(typeof (ImageTypeControl), CID,
                                                                "<Script type=\"text/javascript\" src='" + EPiBasePath +
                                                                "ImageStoreNet/Scripts/editpanel.js'></Script>");
                }
                // Like the include above, this uses EPiBasePath, which ends in '/'.
                string codeToInvoke =
                    "<script src='" + EPiBasePath +
                    "ImageStoreNet/Scripts/DialogManager.js' type='text/javascript'></script>";

                // The argument order here must match the client-side QuasaRoNet_ImageType
                // constructor.
                codeToInvoke = codeToInvoke +
                               "<script type=\"text/javascript\">new " + CID + "(" +
                               JScriptUtil.GetStringParameterAsJScript(hi_propertyData.ClientID) + "," +
                               JScriptUtil.GetStringParameterAsJScript(previewImage.ClientID) + "," +
                               JScriptUtil.GetStringParameterAsJScript(tb_altText.ClientID) + "," +
                               JScriptUtil.GetStringParameterAsJScript(bu_selectImage.ClientID) + "," +
                               JScriptUtil.GetStringParameterAsJScript(bu_clearSelection.ClientID) + "," +
                               JScriptUtil.GetStringParameterAsJScript(DataFactory.NoImageUrl) + "," +
                               JScriptUtil.GetStringParameterAsJScript(TranslateClass.Translate(
                                                                           "/ImageStoreEPi/Edit/InvalidFormatMessage")) +
                               "," +
                               JScriptUtil.GetStringParameterAsJScript(EPiBasePath) + "," +
                               JScriptUtil.GetStringParameterAsJScript(CropRatio) + "," +
                               JScriptUtil.GetStringParameterAsJScript(CurrentUICultureName) +
                               ");</Script>";
                // Unlike the editpanel include, the DialogManager include and the constructor call
                // are added once for each control instance.
                Controls.Add(new LiteralControl(codeToInvoke));
            }
            else
            {
                // View mode outputs nothing for a missing or empty url.
                if (url != null && url.Length > 0)
                {
                    BeldaviaHTMLImage img = new BeldaviaHTMLImage();

                    // Parse the url
                    UrlBuilder ub = UrlBuilder.ParseUrl(url);
                    if (ub != null)
                    {
                        // The fallback arguments give width 0, height 0, no unsharp mask, aspect
                        // ratio kept and Jpeg format when the attributes are absent.
                        ub.Width = StringUtil.ToInt(AttributeSourceControl.Attributes["imagewidth"], 0);
                        ub.Height = StringUtil.ToInt(AttributeSourceControl.Attributes["imageheight"], 0);
                        ub.UnsharpMask = StringUtil.ToBool(AttributeSourceControl.Attributes["unsharpmask"], false);
                        ub.PreserveAspectRatio =
                            StringUtil.ToBool(AttributeSourceControl.Attributes["keepaspectratio"], true);
                        ub.ConversionFormatType = ConversionFormatTypeFactory.GetConversionFormatType(
                            AttributeSourceControl.Attributes["imageformat"], ConversionFormatTypes.Jpeg);

                        url = ub.ToString();

                        // An alt attribute on the source control replaces the stored alt text, but
                        // only when the url parsed.
                        if (AttributeSourceControl.Attributes["alt"] != null)
                        {
                            altText = AttributeSourceControl.Attributes["alt"];
                        }
                    }

                    img.Src = url;

                    // Alt is always set, to an empty string when no text is known.
                    if (altText != null)
                    {
                        img.Alt = altText;
                    }
                    else
                    {
                        img.Alt = "";
                    }

                    // CssClass takes precedence; the source control's class attribute is used only
                    // when CssClass is empty, and a blank result adds no class.
                    string tmpCss = CssClass;
                    if (tmpCss == null || tmpCss.Length == 0)
                    {
                        tmpCss = AttributeSourceControl.Attributes["class"];
                    }

                    if (tmpCss != null && tmpCss.Trim().Length > 0)
                    {
                        img.Attributes.Add("class", tmpCss.Trim());
                    }

                    // When Style is not null its entries are copied one by one, skipping
                    // non-string keys and null values, and the source control's style attribute is
                    // not used. That attribute is used only when Style is null.
                    if (Style != null)
                    {
                        ICollection keys = Style.Keys;
                        IEnumerator enmtr = keys.GetEnumerator();
                        while (enmtr.MoveNext())
                        {
                            string styleKey = enmtr.Current as string;
                            if (styleKey != null)
                            {
                                string styleValue = Style[styleKey];
                                if (styleValue != null)
                                {
                                    img.Style.Add(styleKey, styleValue);
                                }
                            }
                        }
                    }
                    else if (AttributeSourceControl.Attributes["style"] != null)
                    {
                        img.Attributes.Add("style", AttributeSourceControl.Attributes["style"]);
                    }

                    // The trimmed tag gets " /" inserted before its last character; for example
                    // "<img src='a.png'>" becomes "<img src='a.png' />".
                    String imageTag = img.Tag.Trim();
                    imageTag = imageTag.Insert(imageTag.Length - 1, " /");

                    Controls.Add(new LiteralControl(imageTag));
                }
            }
        }
    }
}
