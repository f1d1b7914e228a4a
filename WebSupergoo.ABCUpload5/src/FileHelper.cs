using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace WebSupergoo.ABCUpload5
{
	/// <summary>
	/// File IO helper methods.
	/// </summary>
	internal class FileHelper
	{

		/// <summary>
		/// Stream copier which copies one complete stream to another.
		/// </summary>
		/// <param name="inSrc"></param>
		/// <param name="inDst"></param>
		public static void Copy(Stream inSrc, Stream inDst)
		{
			// Copies from the current position to the end in 64 KiB chunks; the source must
			// support Length.
			Copy(inSrc, 0, inDst, 0, inSrc.Length - inSrc.Position, 65536);
		}

		/// <summary>
		/// Returns all of the data held at a given path.
		/// </summary>
		/// <param name="inPath"></param>
		/// <returns></returns>
		public static byte[] ReadAllBytes(string inPath)
		{
			FileStream fs = OpenFile(inPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			byte[] buff = new byte[(int) fs.Length];
			// A single Read can return fewer bytes than asked for, and that case is reported as an
			// error rather than retried.
			int i = fs.Read(buff, 0, buff.Length);
			fs.Close();
			if (i != buff.Length) 
			{
				throw new System.IO.IOException("Could not read all data from file.");
			}
			return buff;
		}

		/// <summary>
		/// Writes all of the data given to the stream held at a given path.
		/// </summary>
		/// <param name="inPath"></param>
		/// <param name="inOverwrite"></param>
		/// <param name="inSource"></param>
		/// <param name="inStart"></param>
		/// <param name="inLength"></param>
		public static void WriteAllBytes(string inPath, bool inOverwrite, byte[] inSource, int inStart, int inLength)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream(inSource, inStart, inLength, false, false);
			WriteStream(inPath, inOverwrite, ms);
			ms.Close();
		}

		/// <summary>
		/// Returns all of the data held in a given stream.
		/// </summary>
		/// <param name="inStream"></param>
		/// <returns></returns>
		public static byte[] ReadStreamBytes(Stream inStream)
		{
			byte[] buff = new byte[(int) inStream.Length];
			int i = inStream.Read(buff, 0, buff.Length);
			if (i != buff.Length) 
			{
				throw new System.IO.IOException("Could not read all data from stream.");
			}
			return buff;
		}

		/// <summary>
		/// Stream copier which copies from one stream to another.
		/// </summary>
		/// <param name="inSrc"></param>
		/// <param name="inDst"></param>
		/// <param name="inSrcPos"></param>
		/// <param name="inDstPos"></param>
		/// <param name="inLen"></param>
		/// <param name="inChunk"></param>
		public static void Copy(Stream inSrc, long inSrcPos, Stream inDst, long inDstPos, long inLen, int inChunk)
		{
			byte[] buff = new byte[inChunk];
			while (inLen > 0)
			{
				if (inLen < inChunk)
				{
					inChunk = (int) inLen;
				}

				int read = inSrc.Read(buff, 0, inChunk);
				// Stops early at end of stream, so fewer than inLen bytes may be copied without
				// any error.
				if (read <= 0) break;
				
				inDst.Write(buff, 0, read);

				inLen -= read;
			}			
		}

		[DllImport("kernel32", EntryPoint="CreateFile", CharSet=CharSet.Unicode, SetLastError=true)]
		private static extern System.Int32 CreateFile(
			string filename, 
			uint desiredAccess, 
			uint shareMode, 
			uint attributes, 
			uint creationDisposition, 
			uint flagsAndAttributes, 
			uint templateFile);

		/// <summary>
		/// Opens a stream assuming that it is a named stream within a file... i.e. file.htm:stream
		/// </summary>
		/// <param name="inPath"></param>
		/// <param name="inMode"></param>
		/// <param name="inAccess"></param>
		/// <returns></returns>
		public static FileStream OpenNamedStream(string inPath, System.IO.FileMode inMode, System.IO.FileAccess inAccess)
		{
			uint a;
			if (inAccess == FileAccess.Read) a = 0x80000000;
			else if (inAccess == FileAccess.Write) a = 0x40000000;
			else a = 0xC0000000;

			// The access masks are the Win32 GENERIC_READ, GENERIC_WRITE and both combined.
			// FileMode values match the Win32 creation disposition numbers, so the cast passes
			// them straight through. The share mode allows read only.
			int b = CreateFile(inPath, a, 0x1, 0, (uint) inMode, 0x80, 0);
			if (b == -1)
			{
				int c = Marshal.GetLastWin32Error();
				// Win32 error 2 is file not found and 123 is an invalid name, which here signals a
				// volume that cannot hold named streams.
				if (c == 2) throw new System.IO.FileNotFoundException("File stream not found.", inPath);
				else if (c == 123) throw new System.IO.IOException("Unable to create named stream. Check that volume is NTFS formatted.");
				throw new Win32Exception(c);
			}
			// The handle is cast to a 32-bit int, which assumes a 32-bit handle value; the
			// FileStream takes ownership of the handle.
			return new FileStream(new System.IntPtr(b), inAccess, true);
		}

		/// <summary>
		/// Returns a FileStream regardless of whether or not the path is a named or unnamed file/stream.
		/// </summary>
		/// <param name="inPath"></param>
		/// <param name="inMode"></param>
		/// <param name="inAccess"></param>
		/// <returns></returns>
		public static FileStream OpenFile(string inPath, System.IO.FileMode inMode, System.IO.FileAccess inAccess)
		{
			int i = inPath.LastIndexOf(':');
			// A colon after position 2 and after the last backslash marks a named stream such as
			// "C:\a\file.htm:s"; the drive colon at index 1 never qualifies.
			if (i > 2 && i > inPath.LastIndexOf('\\')) return OpenNamedStream(inPath, inMode, inAccess);
			return new FileStream(inPath, inMode, inAccess, FileShare.Read);
		}

		/// <summary>
		/// Writes all of the data given to the stream held at a given path.
		/// </summary>
		/// <param name="inPath"></param>
		/// <param name="inOverwrite"></param>
		/// <param name="inSource"></param>
		public static void WriteStream(string inPath, bool inOverwrite, System.IO.Stream inSource)
		{
			// Without overwrite, CreateNew makes an existing file cause an IOException.
			System.IO.FileMode mode = (inOverwrite ? FileMode.Create : FileMode.CreateNew);
			FileStream dest = OpenFile(inPath, mode, System.IO.FileAccess.Write);
			long start = inSource.Position;
			// Copies from the start of the source whatever its current position, then puts the
			// position back for other readers.
			inSource.Position = 0;
			try
			{
				Copy(inSource, dest);
				inSource.Position = start;
			}
			finally
			{
				dest.Close();
			}
		}



	}
}
