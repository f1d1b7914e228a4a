using System;

namespace ImageStoreNET.CMS.EPiServerInterfaces
{
    /// <summary>
    /// Looks up the image bank's CMS scheduled jobs (QuasaRo.EPiServer5.ScheduledJobImpl);
    /// DataFactory.Instance.IScheduledJob.
    /// </summary>
    public interface IScheduledJob
    {
        Guid GetJobId(string method, string typeName, string assemblyName);
        DateTime NextExecution(Guid ID);
    }
}
