// Stand-in for the EPiServer CMS 5 host: the file system of the CMS (unified files and directories),
// served by a virtual path provider over the folder /Global/ of the web site; the provider is
// registered when the site starts. The stand-in keeps no versions: its files are no IVersioningFile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;

[assembly: PreApplicationStartMethod(typeof(EPiServer.Web.Hosting.UnifiedVirtualPathProvider), "Register")]

namespace EPiServer.Web.Hosting
{
    public interface IVersioningFile
    {
        void CheckOut();
        void CheckIn(string comment);
    }

    public class UnifiedDirectory : VirtualDirectory
    {
        private readonly string _physicalPath;

        public UnifiedDirectory(string virtualPath, string physicalPath) : base(virtualPath)
        {
            _physicalPath = physicalPath;
        }

        public override IEnumerable Directories
        {
            get
            {
                List<UnifiedDirectory> list = new List<UnifiedDirectory>();
                foreach (string path in Directory.GetDirectories(_physicalPath))
                    list.Add(new UnifiedDirectory(VirtualPath + Path.GetFileName(path) + "/", path));
                return list;
            }
        }

        public override IEnumerable Files
        {
            get
            {
                List<UnifiedFile> list = new List<UnifiedFile>();
                foreach (string path in Directory.GetFiles(_physicalPath))
                    list.Add(new UnifiedFile(VirtualPath + Path.GetFileName(path), path));
                return list;
            }
        }

        public override IEnumerable Children
        {
            get
            {
                ArrayList list = new ArrayList((ICollection)Directories);
                list.AddRange((ICollection)Files);
                return list;
            }
        }

        public UnifiedDirectory CreateSubdirectory(string name)
        {
            string path = Path.Combine(_physicalPath, name);
            Directory.CreateDirectory(path);
            return new UnifiedDirectory(VirtualPath + name + "/", path);
        }

        /// <summary>A new empty file in this directory.</summary>
        public UnifiedFile CreateFile(string name)
        {
            string path = Path.Combine(_physicalPath, name);
            File.WriteAllBytes(path, new byte[0]);
            return new UnifiedFile(VirtualPath + name, path);
        }
    }

    public class UnifiedFile : VirtualFile
    {
        private readonly string _physicalPath;

        public UnifiedFile(string virtualPath, string physicalPath) : base(virtualPath)
        {
            _physicalPath = physicalPath;
        }

        public override Stream Open()
        {
            return File.OpenRead(_physicalPath);
        }

        public Stream Open(FileMode mode, FileAccess access)
        {
            return new FileStream(_physicalPath, mode, access);
        }
    }

    /// <summary>Serves the unified files and directories under /Global/; other paths go to the provider before it.</summary>
    public class UnifiedVirtualPathProvider : VirtualPathProvider
    {
        private const string Root = "/Global/";

        public static void Register()
        {
            Directory.CreateDirectory(HostingEnvironment.MapPath(Root));
            HostingEnvironment.RegisterVirtualPathProvider(new UnifiedVirtualPathProvider());
        }

        private string MapPath(string virtualPath)
        {
            string absolute = VirtualPathUtility.ToAbsolute(virtualPath);
            if (VirtualPathUtility.AppendTrailingSlash(absolute).StartsWith(Root, StringComparison.OrdinalIgnoreCase))
                return HostingEnvironment.MapPath(absolute);
            return null;
        }

        public override bool DirectoryExists(string virtualDir)
        {
            string path = MapPath(virtualDir);
            return path != null ? Directory.Exists(path) : Previous.DirectoryExists(virtualDir);
        }

        public override bool FileExists(string virtualPath)
        {
            string path = MapPath(virtualPath);
            return path != null ? File.Exists(path) : Previous.FileExists(virtualPath);
        }

        /// <summary>The unified directory, or null when it does not exist.</summary>
        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            string path = MapPath(virtualDir);
            if (path == null)
                return Previous.GetDirectory(virtualDir);
            return Directory.Exists(path) ? new UnifiedDirectory(VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute(virtualDir)), path) : null;
        }

        /// <summary>The unified file, or null when it does not exist.</summary>
        public override VirtualFile GetFile(string virtualPath)
        {
            string path = MapPath(virtualPath);
            if (path == null)
                return Previous.GetFile(virtualPath);
            return File.Exists(path) ? new UnifiedFile(VirtualPathUtility.ToAbsolute(virtualPath), path) : null;
        }
    }
}
