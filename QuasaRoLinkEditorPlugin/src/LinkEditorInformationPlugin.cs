/*
 * Supplies the content-image variant of the shared link editor plugin by fixing the name, plugin
 * type, target area and dialog mode flags that the base class builds into its generated HTML and
 * script. DisplayValue turns the URL most recently accepted by the base class's ValidateURL into a
 * label on first read and caches the first non-null result.
 */
namespace QuasaRoLinkEditorPlugin
   {
   using DradeRa.Edit.Beldavia.DradeRa;
   using System;

   /// <summary>
   /// Plugin for the link editor's content image field; it inserts an QuasaRo image.
   /// </summary>
   public class LinkEditorInformationPlugin : LinkEditorPluginBase
      {
      /// <summary>
      /// Assigned only inside DisplayValue and only while null, so once a label is resolved it is
      /// kept for the life of the instance, even if ValidateURL later accepts another URL.
      /// </summary>
      private string _displayValue;
      /// <summary>
      /// int.MinValue marks the mode as not yet computed.
      /// </summary>
      private int _dialogApplicationMode = int.MinValue;

      public LinkEditorInformationPlugin()
         {
         }

      protected override int DialogApplicationMode
      {
         get
         {
            if( _dialogApplicationMode == int.MinValue )
            {
               // The two flags are combined with bitwise OR and cast once; the base script writes
               // this number into the dialog URL as ApplicationMode2.
               _dialogApplicationMode = (int)( ImageStoreNET.Classes.Data.ApplicationModes2.insertImageAndExit | ImageStoreNET.Classes.Data.ApplicationModes2.hideShowImageButton );
            }
            return _dialogApplicationMode;
         }
      }
      public override BeldaviaLinkEditorPluginType PluginType
      {
         get
         {
            return BeldaviaLinkEditorPluginType.ContentImage;
         }
      }
      public override BeldaviaLinkEditorPluginTargetArea TargetArea
      {
         get
         {
            return BeldaviaLinkEditorPluginTargetArea.AllowedAreas;
         }
      }

      public override string UniquePluginName
      {
         get
         {
            // Used as the prefix for every generated element id and script function name, so it
            // must stay different from the target plugin's name.
            return "QuasaRoLinkEditorInformationImagePlugin";
         }
      }

      public override string ShortDescription
      {
         get
         {
            return EPiTranslate( "InformationPlugin/ShortDescription", "QuasaRo Image" );
         }
      }

      public override string DisplayValue
      {
         get
         {
            // Skipped until ValidateURL has succeeded; a later failed ValidateURL keeps url but
            // sets ub to null.
            if( _displayValue == null && url != null && ub != null )
            {
               // A positive id is resolved to album and name; otherwise an image known only by
               // Filename gets the translated "Edited image" text in brackets.
               if( ub.Id > 0 )
               {
                  try
                  {
                     _displayValue = ImageStoreNET.Classes.Data.DataFactory.Instance.IPage.GetAlbumAndName( ub.Id );
                  }
                  catch( Exception e )
                  {
                     // Lookup failures are not rethrown: the exception message becomes the label
                     // and is cached like a normal result.
                     _displayValue = e.Message;
                  }
               }
               else if( ub.Filename != null )
               {
                  // When Id is 0 or less and Filename is null, _displayValue stays null, so the
                  // next read tries again.
                  _displayValue = "[" + EPiTranslate("DisplayValueEditedImage", "Edited image") + "]";
               }
            }
            return _displayValue;
         }
      }

   }
}
