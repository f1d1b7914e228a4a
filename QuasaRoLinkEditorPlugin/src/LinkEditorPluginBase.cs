/*
 * Generates the markup and client script that let a link editor page open an image dialog and
 * write the chosen image back into hidden inputs. On the server, ValidateURL parses the incoming
 * URL into ub and keeps the accepted string in url; CustomInvisibleHTML writes both into hidden
 * inputs, and the subclasses' DisplayValue reads them. In the browser, InitializingScriptCalls
 * runs InitControls, which attaches enable and disable functions to the button from ControlButton.
 * OpenQuasaRo builds the dialog query from the hidden inputs, and dialogCallBack writes the chosen
 * image back into them. The server and browser sides stay in step only while both take each id
 * from the same derived property.
 */
namespace QuasaRoLinkEditorPlugin
   {
   using DradeRa.Edit.Beldavia.DradeRa;
   using ImageStoreNET.Classes.Data;
   using System.Text;
   using ImageStoreNET.Classes.Util;
   using System;
   using System.Web;

   /// <summary>
   /// Base for the two QuasaRo link editor plugins. Subclasses supply the plugin name, type,
   /// target area and dialog mode, and every generated element id and script function name is
   /// prefixed with UniquePluginName, so two plugins can share one page only if their names differ.
   /// </summary>
   public abstract class LinkEditorPluginBase : IBeldaviaLinkEditorPlugin
      {
      /// <summary>
      /// Replaced on every ValidateURL call and null when parsing failed; read by
      /// CustomInvisibleHTML and by the subclasses' DisplayValue.
      /// </summary>
      protected UrlBuilder ub;
      /// <summary>
      /// Last URL that ValidateURL accepted; CustomInvisibleHTML writes it, attribute-encoded, into
      /// the hidden value input.
      /// </summary>
      protected string url;

      protected abstract int DialogApplicationMode { get; }

      public abstract BeldaviaLinkEditorPluginType PluginType { get; }
      public abstract BeldaviaLinkEditorPluginTargetArea TargetArea { get; }
      public abstract string UniquePluginName { get; }
      public abstract string DisplayValue { get; }

      /// <summary>
      /// Static, so it is computed on the first read and then shared by every instance of both
      /// plugin types in the process.
      /// </summary>
      private static string _ePiBasePath;
      protected string EPiBasePath
      {
         get
         {
            if( _ePiBasePath == null )
            {
               _ePiBasePath = DataFactory.Instance.IConfig.RootDir();
               // Normalised to end in a slash so the relative paths appended in ControlButton and
               // CustomScripts join correctly. For example, "/cms" becomes "/cms/", an empty
               // string becomes "/", and null becomes "/".
               if(_ePiBasePath == null)
               {
                  _ePiBasePath = "/";
               }
               else if( !_ePiBasePath.EndsWith( "/" ) )
               {
                  _ePiBasePath += "/";
               }
            }
            return _ePiBasePath;
         }
      }

      public LinkEditorPluginBase()
         {
         }

      private string _currentUICultureName;
      public virtual string CurrentUICultureName
      {
         get
         {
            // IsNullOrEmpty is used rather than a null check, so an empty language is queried
            // again on every read instead of being cached.
            if( string.IsNullOrEmpty( _currentUICultureName ) )
            {
               // The result is passed as the last argument of the OpenDialog call in
               // CustomScripts.
               _currentUICultureName = DataFactory.Instance.ISecurity.GetCurrentUserLanguage();
            }
            return _currentUICultureName;
         }
      }

      public   virtual string ShortDescription
         {
         get
            {
            return EPiTranslate( "ShortDescription", "QuasaRo file" );
            }
         }

      private string _imageIDHiddenInputID;
      protected virtual string ImageIDHiddenInputID
      {
         get
         {
            if( _imageIDHiddenInputID == null )
            {
               // UniquePluginName is constant in both subclasses, so caching gives the same value
               // as recomputing it.
               _imageIDHiddenInputID = UniquePluginName + "HiddenQuasaRoImageIDInputID";
            }
            return _imageIDHiddenInputID;
         }
      }

      public virtual string DisplayValueID
      {
         get
         {
            // No element with this id is emitted here; dialogCallBack fills it only if
            // getElementById finds one on the page.
            return UniquePluginName + "DisplayValueInput";
         }
      }

      public   virtual string ControlButton
         {
         get
            {
               // The button starts in the disabled state: its image name contains "_disabled" and
               // IsDisabled is "true". EnableButton swaps "_disabled" for "_off" in src and
               // DisableButton swaps it back, so the image files must use these markers.
               return "<img src=\"" + EPiBasePath + DataFactory.Instance.ISecurity.GetImageFolderPath() + "Editor/QuasaRoEditorPlugin_disabled.gif\" onclick=\"" 
                    + UniquePluginName + "OpenQuasaRo()\" id=\"" + ControlButtonID + "\" IsDisabled=\"true\" alt=\"" + EPiTranslate( "ButtonAltText", "Open QuasaRo" ) + "\">";
            }
      }

      public   virtual string ControlButtonID
         {
         get
            {
            return UniquePluginName + "ControlButton";
            }
         }

      public   virtual string CustomScripts
         {
         get
            {
            // OpenQuasaRo reads imgID from the hidden id input and falls back to 0 when the input
            // is missing or not numeric. If the value input is non-empty, it appends the id and
            // the escaped URL, plus the edit-page parameters when the URL contains "filename_".
            // For example, with id 42 and value "/img/filename_a.jpg", the query is
            // Default2.aspx?ApplicationMode2=<mode>&imageId=42&ImageFilePath=%2Fimg%2Ffilename_a.jpg&showpage=showimage2.aspx&editImage=true.
            // This first chunk ends inside dialogCallBack's if( img ) block and leaves its braces
            // open.
            StringBuilder sb = new StringBuilder(
                  "\r\n\r\n<script src='" + EPiBasePath + "ImageStoreNet/Scripts/DialogManager.js' type='text/javascript'></script>\r\n\r\n"
                + "<script language='JavaScript'>\r\n"
                + "function " + UniquePluginName + "DisableButton(){\r\n"
                + "	var butt = document.getElementById( '" + ControlButtonID + "' );\r\n"
                + "	if( butt ){\r\n"
                + "		var tmp = '' + butt.src;\r\n"
                + "		tmp = tmp.replace( '_off', '_disabled' );\r\n"
                + "		butt.src = tmp;\r\n"
                + "		butt.style.cursor = 'normal';\r\n"
                + "		butt.setAttribute( 'IsDisabled', 'true' );\r\n"
                + "	}\r\n"
                + "}\r\n"
                + "function " + UniquePluginName + "EnableButton(){\r\n"
                + "	var butt = document.getElementById( '" + ControlButtonID + "' );\r\n"
                + "	if( butt ){\r\n"
                + "		var tmp = '' + butt.src;\r\n"
                + "		tmp = tmp.replace( '_disabled', '_off' );\r\n"
                + "		butt.src = tmp;\r\n"
                + "		butt.style.cursor = 'hand';\r\n"
                + "		butt.setAttribute( 'IsDisabled', 'false' );\r\n"
                + "	}\r\n"
                + "}\r\n"
                + "function " + UniquePluginName + "InitControls(){\r\n"
                + "	var butt = document.getElementById( '" + ControlButtonID + "' );\r\n"
                + "	if( butt ){\r\n"
                + "		butt.enableFunction = " + UniquePluginName + "EnableButton;\r\n"
                + "		butt.disableFunction = " + UniquePluginName + "DisableButton;\r\n"
                + "	}\r\n"
                + "}\r\n"
                + "function " + UniquePluginName + "OpenQuasaRoOLD(){\r\n"
                + "	var butt = document.getElementById( '" + ControlButtonID + "' );\r\n"
                + "	if( butt ){\r\n"
                + "		if( butt.getAttribute( 'IsDisabled' ) == 'true' ){\r\n"
                + "			return;\r\n"
                + "		}\r\n"
                + "	}\r\n"
                + "	var imgIDInput = document.getElementById( '" + ImageIDHiddenInputID + "' );\r\n"
                + "	var imgID = 0;\r\n"
                + "	if( imgIDInput ){\r\n"
                + "		if( ! isNaN( imgIDInput.value ) ){\r\n"
                + "			imgID = parseInt( imgIDInput.value );\r\n"
                + "		}\r\n"
                + "	}\r\n"
                + "	var valInp = document.getElementById( '" + ValueInputID + "' );\r\n"
                + "	var params = '?applicationMode=" + DialogApplicationMode + "';\r\n"
                + "	if( valInp ){\r\n"
                + "		if( valInp.value && valInp.value.length > 0 ){\r\n"
                + "			params += '&imageId=' + imgID;\r\n"
                + "			params += '&ImageFilePath=' + escape(valInp.value);\r\n"
                + "			if( valInp.value.toLowerCase().indexOf( 'filename_' ) > -1 ){\r\n"
                + "				params += '&showpage=showimage2.aspx&editImage=true';\r\n"
                + "			}\r\n"
                + "		}\r\n"
                + "	}\r\n"
                + "	//var ret = window.showModalDialog( '" + EPiBasePath + "ImageStoreNET/Edit/' + params, false, 'dialogWidth:750px;dialogHeight:710px;edge:raised;resizable:yes;scroll:yes;status:no;help:no' );\r\n"
                + "}\r\n"
                + "\r\n"
                + "function " + UniquePluginName + "OpenQuasaRo(){\r\n"
                + "\r\n"
                + "	var imgIDInput = document.getElementById( '" + ImageIDHiddenInputID + "' );\r\n"
                + "	var imgID = 0;\r\n"
                + "	if( imgIDInput ){\r\n"
                + "		if( ! isNaN( imgIDInput.value ) ){\r\n"
                + "			imgID = parseInt( imgIDInput.value );\r\n"
                + "		}\r\n"
                + "	}\r\n"
                + "\r\n"
                + "	var params = 'Default2.aspx?ApplicationMode2=" + DialogApplicationMode + "';\r\n"
                + "	var valInp = document.getElementById( '" + ValueInputID + "' );\r\n"
                + "	\r\n"
                + "	if( valInp ){\r\n"
                + "		if( valInp.value && valInp.value.length > 0 ){\r\n"
                + "			params += '&imageId=' + imgID;\r\n"
                + "			params += '&ImageFilePath=' + escape(valInp.value);\r\n"
                + "			if( valInp.value.toLowerCase().indexOf( 'filename_' ) > -1 ){\r\n"
                + "				params += '&showpage=showimage2.aspx&editImage=true';\r\n"
                + "			}\r\n"
                + "		}\r\n"
                + "	}\r\n"
                + "\r\n"
                + "	var dialogParams = new Object();\r\n"
                + "	dialogParams.imageMap = false;\r\n"
                + "	dialogParams.anchors = false;\r\n"
                + "	\r\n"
                + "	IV.OpenDialog( '" + EPiBasePath + "ImageStoreNET/Edit/'+ params, " + UniquePluginName + "dialogCallBack, null, \"width=750,height=710,resizable=yes,scrollbars=yes\", '" + CurrentUICultureName + "');\r\n"
                + "}\r\n"
                + "\r\n"
                + "function " + UniquePluginName + "dialogCallBack(ret, args){\r\n"
                + "	if( ret ){\r\n"
                + "		var img = false;\r\n"
                + "		if( ret.isMultiImageArray ){\r\n"
                + "			img = ret[ 0 ];\r\n"
                + "		}else{\r\n"
                + "			img = ret;\r\n"
                + "		}\r\n"
                + "		if( img ){\r\n"
                + "			var imgIDInput = document.getElementById( '" + ImageIDHiddenInputID + "' );\r\n"
                + "			if( imgIDInput ){\r\n"
                + "				imgIDInput.value = img.ID;\r\n"
                + "			}\r\n"
                + "			var disp = document.getElementById( '" + DisplayValueID + "' );\r\n"
                + "			if( disp ){\r\n"
                + "				if( img.AlbumName ){\r\n"
                + "					disp.value = img.AlbumName + '/' + img.Title + ' [' + img.ID + ']';\r\n"
                + "				}else{\r\n"
                + "					if( img.ID > 0 ){\r\n"
                + "						disp.value = img.Title + ' [' + img.ID + ']';\r\n"
                + "					}else{\r\n"
                + "						disp.value = '[" + EPiTranslate( "DisplayValueEditedImage", "Edited image" ) + "]';\r\n"
                + "					}\r\n"
                + "				}\r\n"
                + "			}\r\n"
                + "			var valInp = document.getElementById( '" + ValueInputID + "' );\r\n"
                + "			if( valInp ){\r\n"
                + "				valInp.value = img.URL;\r\n"
                + "			}"
                  );
            // Only the content-image plugin copies img.AltText into the fixed, unprefixed
            // 'linkContentImageAltTextInput', and only when that input is empty, so alt text the
            // user typed is kept.
            if( PluginType == BeldaviaLinkEditorPluginType.ContentImage )
               {
               sb.Append(
                  "\r\n"
                + "			var altInput = document.getElementById( 'linkContentImageAltTextInput' );\r\n"
                + "			if( altInput ){\r\n"
                + "				if( altInput.value == '' ){\r\n"
                + "					if( img.AltText ){\r\n"
                + "						altInput.value = img.AltText;\r\n"
                + "					}\r\n"
                + "				}\r\n"
                + "			}" );
               }
            // Closes the if( img ), if( ret ) and function blocks left open above. A callback that
            // gets a falsy ret or img changes nothing, and for a multi-image array only element 0
            // is used.
            sb.Append(
                  "\r\n"
                + "		}else{\r\n"
                + "			//alert( 'no return value...??' );\r\n"
                + "		}\r\n"
                + "	}\r\n"
                + "}\r\n"
                + "</script>\r\n");
            return sb.ToString();
            }
         }

      public   virtual string InitializingScriptCalls
         {
         get
            {
               // Only InitControls is called, so the functions from CustomScripts must already be
               // on the page when this runs. If the button is absent, InitControls does nothing.
               return "\r\n" + UniquePluginName + "InitControls();\r\n";
            }
      }

      public   virtual string CustomInvisibleHTML
         {
         get
            {
               // The URL sits inside a double-quoted attribute and is HTML-attribute-encoded. The
               // id is an int, so single quotes are enough. Before any successful ValidateURL, ub
               // is null and the id input holds 0, which OpenQuasaRo reads as imgID.
               return "\r\n<input type='hidden' id='" + ValueInputID + "' value=\"" + HttpUtility.HtmlAttributeEncode( url ) + "\">\r\n"
                          + "<input type='hidden' id='" + ImageIDHiddenInputID + "' value='" + (ub != null ? ub.Id : 0) + "'>\r\n";
            }
      }

      public   virtual string ValueInputID
         {
         get
         {
            return UniquePluginName + "HiddenIVURL";
            }
         }

      public   virtual bool ValidateURL(string url)
         {
         // Every call overwrites ub, with null on failure, while url changes only on success; the
         // return value reports whether parsing succeeded.
         ub = UrlBuilder.ParseUrl(url);
         if( ub != null )
         {
            this.url = url;
         }
         return ub != null;
         }

      protected string EPiTranslate(string key, string fallBack)
         {
         // Every text key lives under one language-file path. For example, "ShortDescription" is
         // looked up as "/ImageStoreEPi/BeldaviaLinkEditorPlugin/ShortDescription", with fallBack
         // used when no translation exists.
         return DataFactory.Instance.IConfig.Translate( "/ImageStoreEPi/BeldaviaLinkEditorPlugin/" + key, fallBack );
         }
      }
   }
