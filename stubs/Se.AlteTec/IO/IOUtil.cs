// Stand-in for the maker's shared library Se.AlteTec: file and folder helpers (only the members the parts call).
using System;
using System.Collections;
using System.IO;

namespace Se.AlteTec.IO
{
	/// <summary>File and folder helpers.</summary>
	public class IOUtil
	{
		private static readonly Random _random = new Random();

		/// <summary>Creates the folder and every missing parent folder.</summary>
		public static void CreateDirectoryRecursive(DirectoryInfo directory)
		{
			Directory.CreateDirectory(directory.FullName);
		}

		/// <summary>
		/// Copies the files of source into target, creating target. Each file that cannot be copied
		/// is added to failedCopies by its path and the copy goes on.
		/// </summary>
		public static void CopyDirectory(string source, string target, bool recursive, bool overwrite, ArrayList failedCopies)
		{
			Directory.CreateDirectory(target);
			foreach (string file in Directory.GetFiles(source))
			{
				try
				{
					File.Copy(file, Path.Combine(target, Path.GetFileName(file)), overwrite);
				}
				catch (Exception)
				{
					failedCopies.Add(file);
				}
			}
			if (recursive)
			{
				foreach (string folder in Directory.GetDirectories(source))
				{
					CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder)), true, overwrite, failedCopies);
				}
			}
		}

		/// <summary>The MIME type of a file name's extension; application/octet-stream when unknown.</summary>
		public static string GetContentType(string fileName)
		{
			switch (Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".xml": return "text/xml";
				case ".txt": return "text/plain";
				case ".htm":
				case ".html": return "text/html";
				case ".css": return "text/css";
				case ".js": return "application/x-javascript";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".gif": return "image/gif";
				case ".png": return "image/png";
				case ".bmp": return "image/bmp";
				case ".tif":
				case ".tiff": return "image/tiff";
				case ".pdf": return "application/pdf";
				case ".zip": return "application/zip";
				default: return "application/octet-stream";
			}
		}

		/// <summary>A random file name of length lowercase letters and digits, without extension.</summary>
		public static string RandomizeFilename(int length)
		{
			const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
			char[] name = new char[length];
			lock (_random)
			{
				for (int i = 0; i < length; i++)
				{
					name[i] = chars[_random.Next(chars.Length)];
				}
			}
			return new string(name);
		}
	}
}
