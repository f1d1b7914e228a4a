/*
 * Supplies the content-link variant of the shared link editor plugin. It has its own unique name,
 * the ContentLink type, the ContentLinks area and a dialog mode that sets hideShowLinkButton where
 * the information plugin sets hideShowImageButton. Its DisplayValue resolves and caches a label
 * from the parsed URL in the same way as the information plugin.
 */
namespace QuasaRoLinkEditorPlugin
   {
   using DradeRa.Edit.Beldavia.DradeRa;

   /// <summary>
   /// Plugin for content links; it makes an QuasaRo image the link target.
   /// </summary>
   public class LinkEditorTargetPlugin : LinkEditorPluginBase
      {
      /// <summary>
      /// int.MinValue marks the flags as not yet combined; they are computed on first read and then
      /// reused.
      /// </summary>
      private int _dialogApplicationMode = int.MinValue;

      public LinkEditorTargetPlugin()
         {
         }

      protected override int DialogApplicationMode
      {
         get
         {
            if( _dialogApplicationMode == int.MinValue )
            {
               _dialogApplicationMode = (int)( ImageStoreNET.Classes.Data.ApplicationModes2.insertImageAndExit | ImageStoreNET.Classes.Data.ApplicationModes2.hideShowLinkButton );
            }
            return _dialogApplicationMode;
         }
      }
      public override BeldaviaLinkEditorPluginType PluginType
      {
         get
         {
            return BeldaviaLinkEditorPluginType.ContentLink;
         }
      }
      public override BeldaviaLinkEditorPluginTargetArea TargetArea
      {
         get
         {
            return BeldaviaLinkEditorPluginTargetArea.ContentLinks;
         }
      }

      public override string UniquePluginName
      {
         get
         {
            // Must differ from the information plugin's name, because generated ids and script
            // functions are keyed on it when both plugins appear on one page.
            return "QuasaRoLinkEditorTargetImagePlugin";
         }
      }

      public override string ShortDescription
         {
         get
            {
            // Same key and fallback as the base getter, so it returns the same text.
            return EPiTranslate( "ShortDescription", "QuasaRo file" );
            }
         }


      /// <summary>
      /// Cached once non-null, and never reset by later ValidateURL calls.
      /// </summary>
      private string _displayValue;
      public override string DisplayValue
      {
         get
         {
            // Resolved only while both url and ub are set; once a label is cached, it is returned
            // whatever ub holds.
            if( _displayValue == null && url != null && ub != null )
            {
               if( ub.Id > 0 )
               {
                  try
                  {
                     _displayValue = ImageStoreNET.Classes.Data.DataFactory.Instance.IPage.GetAlbumAndName( ub.Id );
                  }
                  catch( System.Exception e )
                  {
                     // The exception message becomes the cached label instead of propagating.
                     _displayValue = e.Message;
                  }
               }
               else
               if( ub.Filename != null )
               {
                  // If Id is 0 or less and Filename is null, the value stays null and is retried
                  // on the next read.
                  _displayValue = "[" + EPiTranslate("DisplayValueEditedImage", "Edited image") + "]";
               }
            }
            return _displayValue;
         }
      }
   }
}
