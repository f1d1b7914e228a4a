/*
 * Declares what a link editor plugin exposes: its kind and target area as enum values, markup and
 * script strings with their element IDs, and a URL check.
 */
namespace DradeRa.Edit.Beldavia.DradeRa
{
    public enum BeldaviaLinkEditorPluginType
    {
        Information = 1,
        Target = 2,
        /// <summary>
        /// ContentImage and ContentLink share the values of Information (1) and Target (2), so
        /// comparisons and switches cannot tell the aliases apart.
        /// </summary>
        ContentImage = Information,
        ContentLink = Target
    }

    public enum BeldaviaLinkEditorPluginTargetArea
    {
        WebbPage = 1,
        File = 2,
        MailTo = 3,
        AllowedAreas = 4,
        ContentLinks = 5,
        None = 255
    }

    public interface IBeldaviaLinkEditorPlugin
    {
        BeldaviaLinkEditorPluginType PluginType { get; }
        BeldaviaLinkEditorPluginTargetArea TargetArea { get; }
        string UniquePluginName { get; }
        string ShortDescription { get; }
        string DisplayValue { get; }
        string DisplayValueID { get; }
        string ControlButton { get; }
        string ControlButtonID { get; }
        string CustomScripts { get; }
        string InitializingScriptCalls { get; }
        string CustomInvisibleHTML { get; }
        string ValueInputID { get; }
        bool ValidateURL(string url);
    }
}
