/*
 * Turns a Macintosh type and creator code pair into a file extension. GetExtension first asks the
 * Services for Macintosh registry tables; a failure there is logged and treated as no result. A
 * blank result falls back to a built-in table searched in insertion order, where "----" matches
 * any code, and then to the type code itself as text. The table and wildcard are built once by the
 * static constructor before any lookup runs.
 */
using System;
using System.Web;
using System.Collections;
using Microsoft.Win32;

namespace WebSupergoo.ABCUpload5
{
	/// <summary>
	/// Maps Macintosh type and creator codes to file extensions.
	/// </summary>
	internal class MacFileTypes 
	{
		private const string ParametersKey = @"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\";
		private const string ExtensionsKey = @"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\Extensions\";
		private const string TypeCreatorsKey = @"SYSTEM\CurrentControlSet\Services\MacFile\Parameters\Type_Creators\";
		/// <summary>
		/// Packed code of "----"; an entry field holding it matches any input code in
		/// LookupExtension.
		/// </summary>
		private static uint wildcard;
		private static ArrayList entries;




		public static string GetExtension(uint inType, uint inCreator)
		{
			string e = "";
			try
			{
				e = ReadRegistryExtension(inType, inCreator);
			}
			catch(Exception ex)
			{
				// Any failure, including a missing registry key, is logged and leaves e blank so
				// the built-in table is tried next.
				Log.Write("Unable to read Services for Macintosh prefrences from Registry. " + ex.Message);
			}


			// Blank means "not found" at each stage, so the fallbacks run in order: registry, then
			// table, then the raw type code.
			if (e == "")
			{
				e = LookupExtension(inType, inCreator);
				if (e == "")
				{
					e = MacCodec.CodeToString(inType);
				}
			}
			return e;
		}

		public static string GetExtension(string inType, string inCreator)
		{
			return GetExtension(MacCodec.StringToCode(inType), MacCodec.StringToCode(inCreator));
		}





		public class MacTypeEntry
		{
			public uint CreatorCode;
			public uint TypeCode;
			public string Description;
			public string Extension;
		}
	
		static MacFileTypes()
		{
			entries = BuildTable(new ArrayList());			
			wildcard = MacCodec.StringToCode("----");

		}



		public MacFileTypes()
		{
		}



		private static void AddEntry(ArrayList inList, string inType, string inCreator, string inXt, string inDesc)
		{
			MacTypeEntry e = new MacTypeEntry();
			e.TypeCode = MacCodec.StringToCode(inType);
			e.CreatorCode = MacCodec.StringToCode(inCreator);
			e.Extension = inXt;
			e.Description = inDesc;
			inList.Add(e);
		}

		/// <summary>
		/// Returns the first entry whose type and creator each equal the input or the wildcard.
		/// Type TEXT with creator BNHQ hits its own row and yields HQX before the TEXT/---- row
		/// gives TXT; but TEXT with creator MSWD yields TXT, because that type-only row comes
		/// before the creator-only MSWD row.
		/// </summary>
		private static string LookupExtension(uint inType, uint inCreator)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				MacTypeEntry e = (MacTypeEntry) entries[i];
				bool typeMatch = (e.TypeCode == inType || e.TypeCode == wildcard);
				bool creatorMatch = (e.CreatorCode == inCreator || e.CreatorCode == wildcard);
				if (typeMatch && creatorMatch)
				{
					return e.Extension;
				}
			}
			return "";
		}


		/// <summary>
		/// Order matters to LookupExtension: exact type/creator pairs first, then type-only rows
		/// with a wildcard creator, then creator-only rows with a wildcard type.
		/// </summary>
		private static ArrayList BuildTable(ArrayList inList)
		{
			AddEntry(inList, "AB65", "AD65", "P65",   "Pagemaker 6.5");
			AddEntry(inList, "ALB4", "ALD4", "PM4",   "Pagemaker 4");
			AddEntry(inList, "ALB5", "ALD5", "PM5",   "Pagemaker 5");
			AddEntry(inList, "ALB6", "ALD6", "PM6",   "Pagemaker 6");
			AddEntry(inList, "ART3", "TEXT", "AI",    "Illustrator 3");
			AddEntry(inList, "ART4", "TEXT", "AI",    "Illustrator");
			AddEntry(inList, "ART5", "TEXT", "AI",    "Illustrator");
			AddEntry(inList, "DPRO", "dDOC", "MDP",   "MacDraw Pro");
			AddEntry(inList, "FH50", "AGD1", "FH5",   "Freehand 5");
			AddEntry(inList, "FHD3", "FHA3", "FH3",   "Freehand 3");
			AddEntry(inList, "FMP3", "FMP3", "FP3",   "FileMaker Pro");
			AddEntry(inList, "FXTC", "EggP", "AEP",   "After Effects Project");
			AddEntry(inList, "InDd", "inDn", "IND",   "Indesign Document");
			AddEntry(inList, "MV93", "MD93", "DIR",   "Macromedia Director");
			AddEntry(inList, "StMI", "TEXT", "HTM",   "PageMill HTML page");
			AddEntry(inList, "TEXT", "BNHQ", "HQX",   "BinHex");
			AddEntry(inList, "WP42", "SSIW", "WP4",   "Wordperfect 4");
			AddEntry(inList, "WP50", "SSIW", "WP5",   "Wordperfect 5");
			AddEntry(inList, "ZIP ", "ZIP ", "ZIP",   "Zip Archive");
			AddEntry(inList, "PICT", "----", "PCT",   "Generic PICT");
			AddEntry(inList, "JPEG", "----", "JPG",   "Generic JPEG");
			AddEntry(inList, "GIFf", "----", "GIF",   "Generic GIF");
			AddEntry(inList, "PNGf", "----", "PNG",   "Generic PNG");
			AddEntry(inList, "BMP ", "----", "BMP",   "Generic BMP");
			AddEntry(inList, "TIFF", "----", "TIF",   "Generic TIFF");
			AddEntry(inList, "EPSF", "----", "EPS",   "Generic EPS");
			AddEntry(inList, "MooV", "----", "MOV",   "Generic Movie");

			AddEntry(inList, "TEXT", "----", "TXT",   "Generic Text");
			AddEntry(inList, "HTML", "----", "HTM",   "Generic HTML");
			AddEntry(inList, "PDF ", "----", "PDF",   "Portable Document Format");
			AddEntry(inList, "RTF ", "----", "RTF",   "Rich Text Format");
			AddEntry(inList, "FMP3", "----", "FP3",   "FileMaker Pro");
			AddEntry(inList, "XLBN", "----", "XLS",   "Excel 1");
			AddEntry(inList, "XLS4", "----", "XLS",   "Excel 4");
			AddEntry(inList, "XLS5", "----", "XLS",   "Excel 5");
			AddEntry(inList, "XLS8", "----", "XLS",   "Excel 98");
			AddEntry(inList, "sLS8", "----", "XLS",   "Excel 98 Template");

			AddEntry(inList, "SLD3", "----", "PPT",   "Power Point 3");
			AddEntry(inList, "SLD8", "----", "PPT",   "Power Point 98");
			AddEntry(inList, "PPOT", "----", "PPT",   "Power Point 98 Template");

			AddEntry(inList, "XDOC", "----", "QXD",   "Quark Xpress (all versions)");

			AddEntry(inList, "W6BN", "----", "DOC",   "Microsoft Word 6");
			AddEntry(inList, "W8BN", "----", "DOC",   "Microsoft Word 98");
			AddEntry(inList, "WDBN", "----", "DOC",   "Microsoft Word 3/4/5");
			AddEntry(inList, "WTBN", "----", "DOT",   "Microsoft Word Template");

			AddEntry(inList, "8BIM", "----", "PSD",	"Photoshop 3");
			AddEntry(inList, "8BPS", "----", "PSD",	"Photoshop 3 (calques)");

			AddEntry(inList, "----", "BOBO", "CWK",	"Claris Works");
			AddEntry(inList, "----", "FMP3", "FP3",	"FileMaker Pro");
			AddEntry(inList, "----", "XCEL", "XLS",	"Excel");
			AddEntry(inList, "----", "PPT3", "PPT",	"Power Point");
			AddEntry(inList, "----", "XPR3", "QXD",	"Quark Xpress");
			AddEntry(inList, "----", "MSWD", "DOC",	"Microsoft Word");
			AddEntry(inList, "----", "8BIM", "PSD",	"Photoshop Document");

			return inList;
		}





		/// <summary>
		/// Returns the extension registered for the given type and creator by 
		/// Services for Macintosh, or blank if none is registered.
		/// </summary>
		private static string ReadRegistryExtension(uint inType, uint inCreator)
		{
			// Registry values are compared as text such as "TYPE=" plus the code; Trim drops
			// surrounding spaces, so a padded code like "ZIP " compares as "ZIP".
			string typeValue = "TYPE=" + MacCodec.CodeToString(inType).Trim();
			string creatorValue = "CREATOR=" + MacCodec.CodeToString(inCreator).Trim();
			
			string id = null;
			string extension = "";

			// OpenSubKey returns null for an absent key; the next call then throws, which
			// GetExtension catches and logs.
			RegistryKey key = Registry.LocalMachine.OpenSubKey(TypeCreatorsKey);
			string[] names = key.GetValueNames();
			foreach (string name in names)
			{
				try
				{
					// Each value is read as an array whose first element is the creator text and
					// second the type text; values of another kind or too short throw and are
					// skipped.
					Array value = (Array) key.GetValue(name);
					if ((string) value.GetValue(0) != creatorValue) continue;
					if ((string) value.GetValue(1) != typeValue) continue;
					// The matching value's name identifies the pair and is looked for in the
					// Extensions key as "ID=" plus that name.
					id = "ID=" + name;
					break;
				}
				catch
				{
					continue;
				}
			}
			key.Close();

			if (id != null)
			{
				key = Registry.LocalMachine.OpenSubKey(ExtensionsKey);
				names = key.GetValueNames();
				foreach (string name in names)
				{
					try
					{
						Array value = (Array) key.GetValue(name);
						// An extension value's first element holds the ID it maps to; the value's
						// own name is the extension returned.
						if ((string) value.GetValue(0) != id) continue;
						extension = name;
						break;
					}
					catch
					{
						continue;
					}
				}
				key.Close();
			}
			// Blank when no pair or no extension matched, which sends GetExtension on to the
			// built-in table.
			return extension;
		}
	}
}
