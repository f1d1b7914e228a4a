using System;
using System.Web;

using ImageStoreNET.CMS.EPiServerInterfaces;

using EPiServer;
using EPiServer.PlugIn;
using EPiServer.Scheduler;
using EPiServer.DataAbstraction;

namespace QuasaRo.EPiServer5
{
    /// <summary>
    /// Looks up CMS scheduled jobs by method and type, or by id.
    /// </summary>
    public class ScheduledJobImpl : IScheduledJob
	{
        /// <summary>
        /// Return job ID
        /// </summary>
        public Guid GetJobId(string method, string typeName, string assemblyName)
        {
            // finding scheduled job
            ScheduledJob sj = ScheduledJob.Load(method, typeName, assemblyName);
            if (null != sj)
            {
                return sj.ID;
            }
            // Guid.Empty means no job matched.
            return Guid.Empty;
        }

        /// <summary>
        /// Get the next execution time of the job
        /// </summary>
        public DateTime NextExecution(Guid ID)
        {
            // An unknown id, such as the Guid.Empty of GetJobId, matches no job.
            ScheduledJob sj = ScheduledJob.Load(ID);
            if (null == sj)
                throw new ArgumentException("No scheduled job has the id " + ID, "ID");
            return sj.NextExecution;
        }


	}
}
