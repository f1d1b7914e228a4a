// Stand-in for the EPiServer CMS 5 host: scheduled jobs and their store. In a web site the store is
// the file App_Data/ScheduledJobs.xml, so jobs outlive a restart; elsewhere it is kept in memory.
// The stand-in keeps the jobs; it does not run them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;
using System.Xml.Serialization;
using EPiServer.DataAbstraction;

namespace EPiServer.DataAbstraction
{
    public enum ScheduledIntervalType
    {
        None,
        Hours,
        Days,
        Weeks
    }

    public class ScheduledJob
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string MethodName { get; set; }
        public string AssemblyName { get; set; }
        public bool IsStaticMethod { get; set; }
        public bool IsEnabled { get; set; }
        public int IntervalLength { get; set; }
        public ScheduledIntervalType IntervalType { get; set; }
        public DateTime NextExecution { get; set; }

        /// <summary>Stores the job; a new job gets its ID here.</summary>
        public void Save()
        {
            if (ID == Guid.Empty)
                ID = Guid.NewGuid();
            EPiServer.Scheduler.ScheduledJobStore.Save(this);
        }

        public static ScheduledJobCollection List()
        {
            ScheduledJobCollection jobs = new ScheduledJobCollection();
            foreach (ScheduledJob job in EPiServer.Scheduler.ScheduledJobStore.Load())
                jobs.Add(job);
            return jobs;
        }

        /// <summary>The job with this ID, or null.</summary>
        public static ScheduledJob Load(Guid id)
        {
            return EPiServer.Scheduler.ScheduledJobStore.Load().Find(delegate(ScheduledJob job) { return job.ID == id; });
        }

        /// <summary>The first job that runs this method of this type in this assembly, or null.</summary>
        public static ScheduledJob Load(string methodName, string typeName, string assemblyName)
        {
            return EPiServer.Scheduler.ScheduledJobStore.Load().Find(delegate(ScheduledJob job)
            {
                return job.MethodName == methodName && job.TypeName == typeName && job.AssemblyName == assemblyName;
            });
        }
    }

    public class ScheduledJobCollection : CollectionBase
    {
        public ScheduledJob this[int index]
        {
            get { return (ScheduledJob)List[index]; }
        }

        public int Add(ScheduledJob job)
        {
            return List.Add(job);
        }
    }
}

namespace EPiServer.DataAccess
{
    public class SchedulerDB
    {
        public void Remove(Guid id)
        {
            EPiServer.Scheduler.ScheduledJobStore.Remove(id);
        }
    }
}

namespace EPiServer.Scheduler
{
    /// <summary>
    /// The stored jobs. Every read gives fresh copies, so a job changes in the store only when saved.
    /// </summary>
    internal static class ScheduledJobStore
    {
        private static readonly object _lock = new object();
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<ScheduledJob>));
        private static string _memory;

        /// <summary>The file of the store, or null to keep it in memory.</summary>
        private static readonly string FilePath = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/App_Data/ScheduledJobs.xml") : null;

        internal static List<ScheduledJob> Load()
        {
            lock (_lock)
            {
                string xml = FilePath == null ? _memory : (File.Exists(FilePath) ? File.ReadAllText(FilePath) : null);
                if (string.IsNullOrEmpty(xml))
                    return new List<ScheduledJob>();
                using (StringReader reader = new StringReader(xml))
                    return (List<ScheduledJob>)_serializer.Deserialize(reader);
            }
        }

        internal static void Save(ScheduledJob job)
        {
            lock (_lock)
            {
                List<ScheduledJob> jobs = Load();
                int index = jobs.FindIndex(delegate(ScheduledJob j) { return j.ID == job.ID; });
                if (index < 0)
                    jobs.Add(job);
                else
                    jobs[index] = job;
                Write(jobs);
            }
        }

        internal static void Remove(Guid id)
        {
            lock (_lock)
            {
                List<ScheduledJob> jobs = Load();
                jobs.RemoveAll(delegate(ScheduledJob j) { return j.ID == id; });
                Write(jobs);
            }
        }

        private static void Write(List<ScheduledJob> jobs)
        {
            using (StringWriter writer = new StringWriter())
            {
                _serializer.Serialize(writer, jobs);
                if (FilePath == null)
                {
                    _memory = writer.ToString();
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, writer.ToString());
                }
            }
        }
    }
}
