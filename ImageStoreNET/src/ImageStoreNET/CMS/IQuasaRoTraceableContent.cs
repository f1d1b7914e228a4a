using System.Collections.Generic;

namespace ImageStoreNET.CMS
{
    /// <summary>
    /// A page property that tells which image-bank URLs its value uses (null or empty when none), so
    /// that PluginStartup records them as used images of the page version.
    /// </summary>
    public interface IQuasaRoTraceableContent
    {
        List<string> UsedFileURLList { get; }
    }
}
