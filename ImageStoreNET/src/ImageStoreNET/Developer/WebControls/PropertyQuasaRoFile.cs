using System.Web.UI;
using EPiServer.Core;
using EPiServer.PlugIn;
using ImageStoreNET.Developer.Core;



namespace ImageStoreNET.Developer.WebControls
{
    /// <summary>
    /// Defines the property that should be used together with our PropertyFile implementation.
    /// </summary>
    [PageDefinitionTypePlugIn()]
    public class PropertyQuasaRoFile : PropertyNumber
    {
        /// <summary>
        /// Called by EPI when creating the propeties. 
		/// Do not use this method for your code/logic.
		/// This method is only here since EPI Sweden provided 
		/// ther own implementation.
        /// </summary>
        /// <returns>The edit control.</returns>
        public override IPropertyControl CreatePropertyControl()
        {
            // Editors get the file picker control in edit mode; the stored value is numeric
            // because the class derives from PropertyNumber.
            return new PropertyFileControl();
        }        

        /// <summary>
        /// Called by EPI when creating the propeties. 
		/// Do not use this method for your code/logic.
		/// This method is only here since EPI Sweden provided 
		/// ther own implementation.
        /// </summary>
        public TableRowLayout RowLayout
        {
            // Always uses the normal row layout in edit mode.
            get{return TableRowLayout.Normal;}
        }
    }
}
