/*
 * Carries image references across an EPiServer export and import, using an export package and a
 * mirroring directory on the site. On export, the handler writes each referenced image file and an
 * XML record describing it (album path, file names, size, categories, metadata, conversion format)
 * into the export package. For XhtmlString HTML that is not exported as QuasaRo data, it instead
 * copies the images behind img and a tags into the mirroring directory, rewrites the URLs and
 * registers those files for transfer. On import, the handler reads each record and image part back
 * from the package and stores the file in an image folder. It then either reuses a matching
 * existing image or creates a new database record with its album, categories, metadata and
 * conversion format, and writes the resulting id into the property. Both handlers rely on settings
 * read from DataFactory.Instance and on the mirroring virtual path for part and file names.
 */
namespace QuasaRo.EPiServer5.Data {
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.IO;
	using System.IO.Packaging;
	using System.Reflection;
	using System.Web;
	using System.Web.Hosting;
	using System.Xml.Serialization;

	using EPiServer.Configuration;
	using EPiServer.Core.Transfer;
	using EPiServer.Enterprise;
	using EPiServer.SpecializedProperties;
	using EPiServer.Web;
	using EPiServer.Web.Hosting;

	using ImageStoreNET.Classes.Data;
	using ImageStoreNET.Classes.Handlers;
	using ImageStoreNET.Classes.Util;
	using ImageStoreNET.CMS.Data;

	using Se.AlteTec;
	using Se.AlteTec.IO;
	using Se.AlteTec.Web;
	using Se.AlteTec.Web.MILHtml;

	using QuasaRo.EPiServer5.Mirroring;
	using ImageStoreNET.Classes.Data.Util;

	/// <summary>
	/// Handles exporting and importing of QuasaRo-properies
	/// </summary>
	public class Mirroring {
		/// <summary>
		/// Cached result of IVMirroringDirectory; stays null while the path cannot be resolved, so
		/// resolution is retried on the next access.
		/// </summary>
		private UnifiedDirectory _ivMirroringDirectory;

		/// <summary>
		/// Resolves the mirroring virtual path to a UnifiedDirectory, creating missing subfolders;
		/// returns null when the path setting is empty or its first segment is not a
		/// UnifiedDirectory.
		/// </summary>
		public UnifiedDirectory IVMirroringDirectory {
			get {
				// An empty path setting returns before caching, so the setting is read again on
				// every call until it has a value.
				if(_ivMirroringDirectory == null) {
					string ivMirroringVirtualPath = DataFactory.Instance.MirroringVirtualPath;

					if(string.IsNullOrEmpty(ivMirroringVirtualPath)) {
						return null;
					}

					// Needs a root workaround
					string fixedPath = Uri.UnescapeDataString(ivMirroringVirtualPath);
					// The direct lookup is tried first; the segment walk below runs only when this
					// gives no UnifiedDirectory.
					_ivMirroringDirectory = HostingEnvironment.VirtualPathProvider.GetDirectory(fixedPath) as UnifiedDirectory;

					if(_ivMirroringDirectory == null) {
						// Leading, trailing and doubled slashes give empty entries, which the trim
						// and length check skip; for "/Global/Mirror/" only "Global" and "Mirror"
						// are walked.
						string[] dirs = fixedPath.Split('/');
						bool rootDir = true;
						string virtualPath = "";

						foreach (string dir in dirs) {
							if (dir != null) {
								string directoryName = dir.Trim();

								if (directoryName.Length > 0) {
									// Built without a trailing slash: after two segments it is
									// "/Global/Mirror".
									virtualPath = virtualPath + "/" + directoryName;

									if (rootDir) {
										rootDir = false;
										// Only the first segment is looked up rather than created,
										// in the form "/Global/"; if that fails the field stays
										// null and every later segment is ignored.
										_ivMirroringDirectory = HostingEnvironment.VirtualPathProvider.GetDirectory("/" + directoryName + "/") as UnifiedDirectory;
									}
									else if (_ivMirroringDirectory != null) {
										// Each later level is created under the previous one when
										// missing, otherwise fetched, so the walk ends at the
										// deepest folder of the path.
										if (!HostingEnvironment.VirtualPathProvider.DirectoryExists(virtualPath)) {
											_ivMirroringDirectory = _ivMirroringDirectory.CreateSubdirectory(directoryName);
										}
										else {
											_ivMirroringDirectory = HostingEnvironment.VirtualPathProvider.GetDirectory(virtualPath) as UnifiedDirectory;
										}
									}
								}
							}
						}
					}
				}

				// May still be null; callers check for that before using it.
				return _ivMirroringDirectory;
			}
		}

		/// <summary>
		/// Replaces the exported file reference in an QuasaRo or XhtmlString property with the
		/// id of the image stored on this site, importing the file and its XML record from the
		/// package.
		/// </summary>
		public void DataImporter_ImportPropertyEvent(object sender, TransformPropertyEventArgs e) {
			// With the setting off, imported properties keep exactly the values that were
			// exported.
			if(!DataFactory.Instance.ExportQuasaRoProperties) {
				return;
			}

			// A hard cast: a sender of another type throws here, while a null sender passes and is
			// stopped by the null check below.
			DataImporter dataImporter = (DataImporter)sender;

			if(dataImporter != null && e.PropertySource != null && e.PropertySource.TypeName != null) {
				// Only ImageStoreNET properties and XhtmlString properties are handled; all other
				// properties pass through untouched.
				if(e.PropertySource.TypeName.StartsWith("ImageStoreNET.") || e.PropertySource.TypeName.StartsWith("EPiServer.SpecializedProperties.PropertyXhtmlString")) {
					IMirroringProperty mp = MirroringPropertyFactory.GetProperty(e.PropertySource);

					// Each pass imports one referenced image and writes its new id back; the loop
					// ends when the property reports that all references are imported; an empty property has none.
					while (mp != null && e.PropertySource.Value != null && !mp.IsImported(e.PropertySource)) {
						// The package part name recorded at export time, i.e. the mirroring path
						// followed by the image file name.
						string filename = mp.GetVirtualFilename(e.PropertySource);

						// A property with no file in the package (no name, or only the mirroring
						// path that the export marks it with) still gets SetNewId with null, so
						// it no longer points at an id from the source site.
						if(filename == null || filename.EndsWith("/")) {
							e.PropertySource = mp.SetNewId(e.PropertySource, null);
							break;
						}

						// The record sits beside the image under the same name plus ".xml", the
						// naming the export handler writes.
						string importingXmlFilename = filename + ".xml";

						XmlSerializer serializer = new XmlSerializer(typeof(MirroringXmlObject));
						// The package is reopened from the importer's stream on every pass and
						// closed once the image part has been read; GetPart throws if either part
						// is absent.
						ZipPackage package = (ZipPackage)Package.Open(dataImporter.Stream);

						ZipPackagePart zipPartImportXml = (ZipPackagePart)package.GetPart(new Uri(importingXmlFilename, UriKind.Relative));

						TextReader textReader = new StreamReader(zipPartImportXml.GetStream(FileMode.Open));
						MirroringXmlObject mxo = (MirroringXmlObject)serializer.Deserialize(textReader);
						textReader.Close();

						ZipPackagePart zipPartImportImage = (ZipPackagePart)package.GetPart(new Uri(filename, UriKind.Relative));

						// Gives back either a database id or, for edited images, a file name,
						// which SetNewId stores in place of the old reference.
						string id = ImportAndGetId(filename, mxo, mp.GetImportImageStorageTypes(e.PropertySource), zipPartImportImage);
						package.Close();
						// Writing the id moves the property on, so IsImported can eventually end
						// the loop.
						e.PropertySource = mp.SetNewId(e.PropertySource, id);
						// Returns -1 when the record carries no conversion format, and only
						// positive ids are applied to the property.
						int conversionFormatID = ImportConversionFormat(mxo.ConversionFormat);

						if(conversionFormatID > 0) {
							e.PropertySource = mp.SetImportConversionFormat(e.PropertySource, conversionFormatID);
						}

						// XhtmlString destinations receive the rewritten value after each image,
						// so the destination holds all replacements once the loop ends.
						if(e.PropertySource.TypeName.StartsWith("EPiServer.SpecializedProperties.PropertyXhtmlString")) {
							e.PropertyDestination.Value = e.PropertySource.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies QuasaRo images referenced by a property into the export package, or into the
		/// mirroring directory for images linked inside XhtmlString HTML. Nothing is exported
		/// unless a mirroring directory can be resolved.
		/// </summary>
		public void DataExporter_ExportPropertyEvent(object sender, TransformPropertyEventArgs e) {
			// Without a mirroring directory the exporter is left untouched, including its
			// ExcludeFiles flag.
			if(IVMirroringDirectory == null) {
				return;
			}

			// Uses "as", so a sender of another type becomes null and the null check below skips
			// all work.
			DataExporter dataExporter = sender as DataExporter;

			// Keep track of any added misc files
			List<VirtualFile> misc = new List<VirtualFile>();

			// Set only when an HTML URL has been rewritten; it decides whether the XhtmlString
			// value is replaced.
			bool changed = false;
			
			string newXHtmlString = null;

			if(dataExporter != null && e.PropertySource != null && e.PropertySource.TypeName != null) {
				// Set for every property that reaches this point, whether or not any image is
				// found.
				dataExporter.ExcludeFiles = false;

				// Handle QuasaRo-properties
				if(e.PropertySource.TypeName.StartsWith("ImageStoreNET.") || (e.PropertySource.TypeName.StartsWith("EPiServer.SpecializedProperties.PropertyXhtmlString") && DataFactory.Instance.ExportQuasaRoProperties)) {
					// Only ImageStoreNET properties can fall through to the else branch;
					// XhtmlString with export off never enters this block and goes to the HTML
					// branch below instead.
					if(DataFactory.Instance.ExportQuasaRoProperties) {
						IMirroringProperty mp = MirroringPropertyFactory.GetProperty(e.PropertySource);

						// Each pass writes one image file and its XML record and marks it by file
						// name, until the property reports that all references are exported; an empty property has none.
						if(mp != null && e.PropertySource.Value != null && !mp.IsExported(e.PropertySource)) {
							// A do-while because the check above has already established that at
							// least one reference is still unexported.
							do {
								// The file and data object for the current reference; a missing
								// one of either stops the loop early.
								FileInfo file = mp.GetExportingFile(e.PropertySource);
								ImageStoreNET.Classes.Data.DataObject dob = mp.GetDataObject(e.PropertySource);

								if(file == null || dob == null) {
									break;
								}

								// Refresh rereads disk state so Exists reflects the file as it is
								// now.
								file.Refresh();

								if(!file.Exists) {
									break;
								}

								string filename = file.Name;
								// The image part and its record share one base name; for file
								// "a.jpg" the parts are the mirroring path plus "a.jpg" and plus
								// "a.jpg.xml", which the import handler reads back.
								string virtualFilename = UriUtil.EnsureSlashAtEnd(DataFactory.Instance.MirroringVirtualPath) + filename;
								string importingXmlFilename = UriUtil.EnsureSlashAtEnd(DataFactory.Instance.MirroringVirtualPath) + filename + ".xml";

								CopyFileToPackage(dataExporter, file, virtualFilename);
								// The size of the file actually copied is recorded, so import can
								// compare it with an existing image's physical size.
								CopyImageXmlToPackage(dataExporter, dob, importingXmlFilename, file.Length, mp.GetExportConversionFormat(e.PropertySource));

								// Marking the reference with its file name lets IsExported
								// advance; the import side later resolves this name to a part.
								e.PropertySource = mp.SetImageFileName(e.PropertySource, filename);
							}
							while (!mp.IsExported(e.PropertySource));
							// Reached true only after an early break; the file name is cleared so
							// the property holds no reference to a file that was not packaged.
							if (!mp.IsExported(e.PropertySource)) {
								e.PropertySource = mp.SetImageFileName(e.PropertySource, null);
							}
							// If this is a QuasaRo-property, always set IsHandled to true to keep original file pointer unchanged
							e.IsHandled = true;
						}
					}
					else {
						// With QuasaRo export turned off, the property value is cleared and
						// marked handled, so no reference to this site's images is exported.
						e.PropertySource.Value = null;
						e.IsHandled = true;
					}
				}
				// Handle IV linking in XhtmlString-properties
				else if (e.PropertySource.TypeName.Equals("EPiServer.SpecializedProperties.PropertyXhtmlString")) {
					// Without QuasaRo export, images in HTML are still carried across as plain
					// files in the mirroring directory, with src and href rewritten to point at
					// them.
					newXHtmlString = e.PropertySource.Value;

					if(newXHtmlString != null) {
						// Parses the HTML into a tree so img and a attributes can be edited in
						// place and written back through htmlDoc.HTML.
						HtmlParser htmlParser = new HtmlDomainTreeParser(false, false);
						HtmlDocument htmlDoc = htmlParser.Parse(newXHtmlString);

						// Check img-tags
						HtmlNodeCollection nodes = htmlDoc.Nodes.FindByName("img");

						if (nodes != null) {
							for (int i = 0; i < nodes.Count; i++) {
								HtmlElement element = nodes[i] as HtmlElement;

								if (element != null) {
									HtmlAttribute src = element.Attributes["src"];

									if (src != null && src.Value != null) {
										// Only URLs that UrlBuilder can parse are followed; others
										// are left as written.
										UrlBuilder ub = UrlBuilder.ParseUrl(src.Value);

										if (ub != null) {
											// Resolves the URL to the physical file behind it; a
											// missing or deleted file leaves the attribute
											// unchanged.
											FileInfo file = ImageHandler.ParseUrlAndGetImage(src.Value).File;

											if(file != null) {
												file.Refresh();

												if(file.Exists) {
													// The name joins the site display name with every
													// URL parameter, so each rendering of an image gets
													// its own file, and the same rendering maps to the
													// same name, which AddUnifiedFile reuses; a true
													// PreserveAspectRatio writes "0" and false writes
													// "1", and a null ICC profile or file name becomes
													// "none".
													string filename = EPiServer.Configuration.Settings.Instance.SiteDisplayName + "_" + ub.Id + "_" + ub.ConversionFormatId + "_" + ub.Scope + "_" + ub.Width + "_" + ub.Height + "_" + (ub.PreserveAspectRatio ? "0" : "1") + "_" + ub.CompressionQuality + "_" + ub.Dpi + "_" + (ub.ICCProfile ?? "none") + "_" + (ub.Filename ?? "none") + file.Extension;

													// Not null here, since the handler returned at the
													// top when no mirroring directory exists.
													VirtualFile vFile = AddUnifiedFile(file, filename);
													misc.Add(vFile);

													// The img now points at the mirroring copy, whose
													// virtual path travels with the export.
													src.Value = vFile.VirtualPath;
													changed = true;
												}
											}
										}
									}
								}
							}
						}

						// Check a-tags (links to original file)
						nodes = htmlDoc.Nodes.FindByName("a", true);

						// Links are handled the same way as images, so anchors to the original
						// file also point at the mirroring copy.
						if (nodes != null) {
							for (int i = 0; i < nodes.Count; i++) {
								HtmlElement element = nodes[i] as HtmlElement;

								if (element != null) {
									HtmlAttribute href = element.Attributes["href"];

									if (href != null && href.Value != null) {
										UrlBuilder ub = UrlBuilder.ParseUrl(href.Value);
										if (ub != null) {
											FileInfo file = ImageHandler.ParseUrlAndGetImage(href.Value).File;

											if (file != null) {
												file.Refresh();

												if (file.Exists) {
													string filename = EPiServer.Configuration.Settings.Instance.SiteDisplayName + "_" + ub.Id + "_" + ub.ConversionFormatId + "_" + ub.Scope + "_" + ub.Width + "_" + ub.Height + "_" + (ub.PreserveAspectRatio ? "0" : "1") + "_" + ub.CompressionQuality + "_" + ub.Dpi + "_" + (ub.ICCProfile ?? "none") + "_" + (ub.Filename ?? "none") + file.Extension;

													VirtualFile vFile = AddUnifiedFile(file, filename);
													misc.Add(vFile);

													// Rewrites the link target to the copy, using the
													// same naming as for img tags.
													href.Value = vFile.VirtualPath;
													changed = true;
												}
											}
										}
									}
								}
							}
						}

						// Only rebuild HTML, don't touch the Value if nothing changed
						newXHtmlString = htmlDoc.HTML;
					}

					// Update value only if was changed
					if(changed && newXHtmlString != null) {
						// Replacing only on change keeps untouched HTML byte for byte, since
						// reserializing the tree could alter formatting.
						e.PropertySource.Value = newXHtmlString;
					}
				}

				// Files copied for HTML are registered with the exporter so they are included in
				// the transfer; the list is empty for other branches.
				if(dataExporter.FileTransfer != null) {
					foreach(VirtualFile vFile in misc) {
						dataExporter.FileTransfer.AddFile(vFile.VirtualPath);
					}
				}
			}
		}

		/// <summary>
		/// Serializes one MirroringXmlObject into a package part; FileMode.Create replaces any
		/// content already in a reused part.
		/// </summary>
		private void CopyImageXmlToPackage(DataExporter de, ImageStoreNET.Classes.Data.DataObject dob, string virtualFilename, Nullable<long> fileSize, ConversionFormat conversionFormat) {
			ZipPackagePart zipPart = GetZipPackagePart(de, virtualFilename, IOUtil.GetContentType(".xml"));
			StreamWriter sw = new StreamWriter(zipPart.GetStream(FileMode.Create, FileAccess.Write));
			MirroringXmlObject mxo = new MirroringXmlObject();

			mxo.AlbumPath = dob.Album.AlbumPath;
			mxo.DateAdded = dob.DateAdded;
			mxo.FileName = dob.Filename;
			mxo.OriginalFileName = dob.OriginalFilename;

			// The size of the exported file is preferred; the stored PhysicalFileSize is used only
			// when no size is passed.
			if(fileSize != null) {
				mxo.FileSize = (long)fileSize;
			}
			else {
				mxo.FileSize = dob.PhysicalFileSize;
			}

			mxo.CategoryCollection = dob.Categories;
			mxo.MetaDateCollection = dob.MetaData;
			mxo.ConversionFormat = conversionFormat;

			XmlSerializer serializer = new XmlSerializer(typeof(MirroringXmlObject));
			serializer.Serialize(sw, mxo);
			sw.Flush();
			sw.Close();
		}

		private static ConversionFormat GetRequestedConversionFormat(UrlBuilder ub) {
			ConversionFormat convFormat = ConversionFormat.Original; 

			if(ub.ConversionFormatId > 0)	convFormat = DataFactory.Instance.AllConversionFormats.GetConversionFormatByConversionFormatId(ub.ConversionFormatId); 
			if(ub.HasScope(ImageScopes.IconThumbnail))	convFormat = convFormat.Merge(DataFactory.Instance.IconThumbnailFormat); 
			if(ub.HasScope(ImageScopes.SmallThumbnail))		convFormat = convFormat.Merge(DataFactory.Instance.SmallThumbnailFormat); 
			if(ub.HasScope(ImageScopes.BigThumbnail))	convFormat = convFormat.Merge(DataFactory.Instance.BigThumbnailFormat); 

			//Check max image size
			if(ub.HasScope(ImageScopes.Max))
			{
				int max_width = DataFactory.Instance.MaxImageWidth;
				int max_height = DataFactory.Instance.MaxImageHeight;

				ub.Width		= ub.Width == 0 ? max_width : max_width == 0 ? ub.Width : Math.Min(ub.Width, max_width);
				ub.Height	= ub.Height == 0 ? max_height : max_height == 0 ? ub.Height: Math.Min(ub.Height, max_height);
			}

			if(((int)ub.Scope & (384+6)) > 0) ub.ConversionFormatType = ConversionFormatTypeFactory.MergeFormatTypes(ub.ConversionFormatType, ConversionFormatTypes.Watermark); 
			ConversionFormat cf = new ConversionFormat(0, null, ub.ConversionFormatType, ub.Height, ub.Width, ub.Dpi, ub.PreserveAspectRatio, ub.UnsharpMask, true, ub.ICCProfile, ub.CompressionQuality);
			cf.Download = ub.Download;
			convFormat = convFormat.Merge(cf);
			return convFormat;
		}
	
		private static bool IsImageScope(ImageScopes scope) {
			return ContainsScope(ImageScopes.Big, scope) || ContainsScope(ImageScopes.BigThumbnail, scope) || ContainsScope(ImageScopes.Small, scope) || ContainsScope(ImageScopes.SmallThumbnail, scope) || ContainsScope(ImageScopes.Max, scope) || ContainsScope(ImageScopes.Thumbnail, scope) || ContainsScope(ImageScopes.IconThumbnail, scope) || ContainsScope(ImageScopes.Image, scope) || ContainsScope(ImageScopes.Conversion, scope);
		}
	
		private static bool ContainsScope(ImageScopes scope1, ImageScopes scope2) {
			return (scope1 & scope2) == scope1;
		}

		private static bool IsImageGif(ImageStoreNET.Classes.Data.DataObject image) {		
			if(!image.IsImage) return false;
			if(image.OriginalFileExtension == null || image.OriginalFileExtension.Length == 0) return false;
			if(image.OriginalFileExtension.ToLower().Equals("gif")) return true;
			return false;
		}

		private static FileInfo GetFile(string filename, ImageStorageTypes type, User user, int storageID) {
			FileInfo file;
			if(File.Exists(filename))  file = new FileInfo(filename);
			else
			{
				string folder = GetFolderPath(type, user, storageID);
				ValidatePath(folder, folder + "\\" + filename);
				file = new FileInfo(folder + "\\" + filename);
			}
			if(!file.Exists) throw new ArgumentException("File " + file.FullName + " does not exist");
			return file;
		}

		/// <summary>
		/// Throws unless the file's directory is the parent folder or lies beneath it, compared
		/// without case after both paths are made full; for parent "C:\img", "C:\img\a.jpg" passes,
		/// while "C:\img\..\a.jpg" (directory "C:\") and "C:\img2\a.jpg" fail, the latter because a
		/// separator is appended before the prefix test.
		/// </summary>
		private static void ValidatePath(string parentPath, string fileName) {
			DirectoryInfo parentDirectory = new DirectoryInfo(parentPath);
			FileInfo filePath = new FileInfo(fileName);
			// Trailing separators are trimmed so "C:\img\" and "C:\img" compare alike.
			string parentFullName = parentDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string directoryName = filePath.DirectoryName;

			if(directoryName == null || !(directoryName.Equals(parentFullName, StringComparison.OrdinalIgnoreCase) || directoryName.StartsWith(parentFullName + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))) {
				throw new ApplicationException("Security exception! File " + filePath.FullName + " is not in the " + parentDirectory.FullName + " folder");
			}
		}

		/// <summary>
		/// Get the folderpath for a specific imagestorage
		/// </summary>
		/// <param name="type">The imagestoragetype</param>
		/// <param name="user">The user to get tempfiles from</param>
		/// <param name="id">The id</param>
		/// <returns>The path</returns>
		private static string GetFolderPath(ImageStorageTypes type, User user, int id) {
			// The id is used only for converted images and shopping orders, and the user only for
			// temp images; for ConvertedImages with id 5 the result is the image folder plus
			// "\ConversionFormats\5". Unlisted types throw NotSupportedException.
			switch (type) {
				case ImageStorageTypes.OriginalImages: return DataFactory.Instance.ImageFolder.FullName;
				case ImageStorageTypes.ConvertedImages: return DataFactory.Instance.ImageFolder.FullName + @"\ConversionFormats\" + id;
				case ImageStorageTypes.EditedImages: return DataFactory.Instance.EditedImageFolder.FullName;
				case ImageStorageTypes.ExternalImages: return DataFactory.Instance.ExternalImageFolder.FullName;
				case ImageStorageTypes.TempImages: return DataFactory.Instance.TempImageFolder.FullName + @"\" + user.Name;
				case ImageStorageTypes.ShoppingOrder: return DataFactory.Instance.ShoppingOrderFolder.FullName + @"\" + id;
				case ImageStorageTypes.ExtensionImages: return DataFactory.Instance.ImageFolder.FullName + @"\Extensions";
				default: throw new NotSupportedException("ImageStorageType " + type + " is not supported");
			}
		}

			/// <summary>
			/// Any unified file before? If not create it (and its dependants)
			/// </summary>
			/// <param name="originalFile">The original file</param>
			/// <param name="fileName">The requested file name</param>
		private VirtualFile AddUnifiedFile(FileInfo originalFile, string fileName) {
			// Returns the existing file when this name already exists under the mirroring path, so
			// repeated references share one copy.
			string virtualPath = UriUtil.EnsureSlashAtEnd(DataFactory.Instance.MirroringVirtualPath) + fileName;

			UnifiedDirectory addUnified = IVMirroringDirectory;

			// Null when no mirroring directory can be resolved.
			if(addUnified == null) {
				return null;
			}

			if (HostingEnvironment.VirtualPathProvider.FileExists(virtualPath)) {
				return HostingEnvironment.VirtualPathProvider.GetFile(virtualPath);
			}

			long time = DateTime.Now.Ticks;
			Stream stream = null;
			string fileNameToLoad = fileName;

			string path = System.IO.Path.Combine(addUnified.VirtualPath, fileNameToLoad);

			// Find an unique filename (possible collision on filename otherwise)
			UnifiedFile file;
			// If a file is still found at the combined path, names built from the current tick
			// count are tried until one is free.
			while ((file = HostingEnvironment.VirtualPathProvider.GetFile(path) as UnifiedFile) != null) {
				time = DateTime.Now.Ticks;
				fileNameToLoad = "~EPI" + (time + 1).ToString() + ".TMP";

				path = System.IO.Path.Combine(addUnified.VirtualPath, fileNameToLoad);
			}

			file = addUnified.CreateFile(fileNameToLoad);

			// Versioned file systems need the file checked out before writing and checked in
			// afterwards; non-versioned ones skip both steps.
			IVersioningFile versioningFile = file as IVersioningFile;
			if(versioningFile != null) {
				versioningFile.CheckOut();
			}

			stream = file.Open(FileMode.Create, FileAccess.Write);

			Stream inStream = originalFile.OpenRead();

			// Copies in 8096-byte chunks until Read returns 0.
			byte[] content = new byte[8096];
			int bread = 0;

			while((bread = inStream.Read(content, 0, 8096)) > 0) {
				stream.Write(content, 0, bread);
			}

			stream.Flush();
			stream.Close();
			inStream.Close();

			if(versioningFile != null) {
				versioningFile.CheckIn("File exported by QuasaRo");
			}

			return file;
		}

		/// <summary>
		/// Streams a disk file into a package part named by virtualFilename, with its content type
		/// taken from the file extension.
		/// </summary>
		private void CopyFileToPackage(DataExporter de, FileInfo file, string virtualFilename) {
			ZipPackagePart zipPart = GetZipPackagePart(de, virtualFilename, IOUtil.GetContentType(file.Name));

			Stream outStream = zipPart.GetStream(FileMode.Create, FileAccess.Write);
			Stream inStream = file.OpenRead();

			byte[] content = new byte[8096];
			int bread = 0;
			while ((bread = inStream.Read(content, 0, 8096)) > 0) {
				outStream.Write(content, 0, bread);
			}

			outStream.Flush();
			outStream.Close();
			outStream.Dispose();
			inStream.Close();
			inStream.Dispose();
		}

		private ZipPackagePart GetZipPackagePart(DataExporter de, string virtualFilename, string contentType) {
			// The exporter's package is read through its non-public "_package" field, searched on
			// the exporter's own type and then on its direct base type.
			FieldInfo packageField = de.GetType().GetField("_package", BindingFlags.NonPublic | BindingFlags.Instance);

			if(packageField == null) {
				packageField = de.GetType().BaseType.GetField("_package", BindingFlags.NonPublic | BindingFlags.Instance);
			}

			if(packageField == null) {
				// Raised when neither type declares the field, which stops the export of this
				// property.
				throw new Exception("Unable to get ZipPackagePart for exporting QuasaRo properties");
			}

			ZipPackage package = packageField.GetValue(de) as ZipPackage;

			// Parts are stored uncompressed. An image shown by several properties is written to the
			// part that its first export made.
			Uri partUri = new Uri(virtualFilename, UriKind.Relative);
			return (ZipPackagePart)(package.PartExists(partUri) ? package.GetPart(partUri) : package.CreatePart(partUri, contentType, CompressionOption.NotCompressed));
		}

		/// <summary>
		/// Stores one packaged image on this site and returns its id, reusing existing data where
		/// the record shows it is unchanged.
		/// </summary>
		private static string ImportAndGetId(string imageFileName, MirroringXmlObject mxo, ImageStorageTypes storageType, ZipPackagePart zipPart) {
			DateTime dateAdded = mxo.DateAdded;
			string filename = mxo.FileName;
			string originalFilename = mxo.OriginalFileName;
			long fileSize = mxo.FileSize;

			User user = DataFactory.Instance.SystemUser;
			// Import always uses the system user and id 0, so only the storage types that ignore
			// those arguments resolve to a useful folder.
			string folder = GetFolderPath(storageType, user, 0);

			if(storageType == ImageStorageTypes.EditedImages) {
				// Edited images are stored under "imp_" plus the last segment of the part name;
				// "/Mirror/a.jpg" becomes "imp_a.jpg".
				filename = "imp_" + imageFileName.Substring(imageFileName.LastIndexOf("/") + 1);
				ValidatePath(folder, Path.Combine(folder, filename));

				if(File.Exists(Path.Combine(folder, filename))) {
					FileInfo fi = new FileInfo(Path.Combine(folder, filename));
					// An existing file of the same length counts as the same image and is reused
					// without copying.
					if(fi.Length == fileSize) {
						return filename;
					}
				}
			}
			else {
				// Does the image exist already?
				int existingId = DataFactory.Instance.GetDataObjectId(dateAdded, originalFilename);
				// The lookup uses date added and original name; -1 means no match.
				if(existingId != -1) {
					// It may exist, but most certainly it has been changed. The filename and size is the controling property.
					DataObject existingDob;
					DataFactory.Instance.GetDataObject(existingId, out existingDob);

					// The same file name and the same size together mark the image as unchanged;
					// only its categories and metadata are merged in.
					if(existingDob.Filename == filename && existingDob.PhysicalFileSize == fileSize) {
						// Did not change. Can assume that it is identical, and return the id.

						// Maybe the metadata and the categories has changed though
						SetCategories(existingDob, mxo.CategoryCollection);
						// Categories and metadata from the record are merged even when the image
						// itself is reused.
						SetMetaData(existingDob, mxo.MetaDateCollection);

						return existingId.ToString();
					}
				}
			}

			// If no id's was returned, get a new name for the file
			while(DataFactory.Instance.PathExist(filename) || File.Exists(Path.Combine(folder, filename))) {
				// The extension is kept and the rest is replaced by a random 20-character name
				// until neither the database nor the folder has it.
				string ext = filename.Substring(filename.LastIndexOf("."));
				filename = IOUtil.RandomizeFilename(20) + ext;
			}

			ValidatePath(folder, Path.Combine(folder, filename));
			FileInfo file = new FileInfo(Path.Combine(folder, filename));
			FileStream fs = file.OpenWrite();

			Stream inZipPart = zipPart.GetStream();

			// Copies the part to disk in 256-byte reads until Read returns 0.
			int length = 256;
			byte[] buffer = new byte[length];
			int bread = inZipPart.Read(buffer, 0, length);
			while(bread > 0) {
				fs.Write(buffer, 0, bread);
				bread = inZipPart.Read(buffer, 0, length);
			}

			fs.Flush();
			fs.Close();
			inZipPart.Close();
			fs.Dispose();
			inZipPart.Dispose();

			string returnId;

			if(storageType == ImageStorageTypes.EditedImages) {
				returnId = filename;
			}
			else {
				// Finally import the new information
				try {
					// Creates any missing albums on the record's path; if this or the database
					// import fails, the copied file is deleted and the exception is thrown on.
					int albumId = ImportAlbum(mxo.AlbumPath);
					returnId = DataFactory.Instance.ImportFileIntoDatabase(filename, originalFilename, dateAdded, albumId).ToString();
				}
				catch (Exception ex) {
					file.Delete();
					throw ex;
				}

				// Get the imported file to fill it's pants with categories and metadatum
				DataObject dob;
				// The id string is parsed back to load the new record so categories and metadata
				// can be attached.
				DataFactory.Instance.GetDataObject(int.Parse(returnId), out dob);
				SetCategories(dob, mxo.CategoryCollection);
				SetMetaData(dob, mxo.MetaDateCollection);
			}
			
			return returnId;
		}

		/// <summary>
		/// Matches categories by name; a missing one is created through UpdateCategory with id -1,
		/// then found again by name and attached. Each addition saves the image's full category
		/// list at once.
		/// </summary>
		private static void SetCategories(DataObject dob, CategoryList cList) {
			foreach (Category cat in cList) {
				bool exist = false;
				foreach (Category category in DataFactory.Instance.Categories) {
					if (cat.Name == category.Name) {
						if (!dob.Categories.Contains(category)) {
							dob.Categories.Add(category);
							DataFactory.Instance.UpdateImageCategories(dob.Id, dob.Categories);
						}
						exist = true;
						break;
					}
				}
				if (!exist) {
					DataFactory.Instance.UpdateCategory(-1, cat.Name);
					foreach (Category category in DataFactory.Instance.Categories) {
						if (cat.Name == category.Name) {
							dob.Categories.Add(category);
							DataFactory.Instance.UpdateImageCategories(dob.Id, dob.Categories);
							break;
						}
					}
				}
			}			
		}

		/// <summary>
		/// Matches metadata fields by name. A same-named field with the same type, MustBeEntered,
		/// DefaultShow and UseAsAltText is reused; otherwise a renamed or new field is used. Each
		/// field attached is also added to the image's album.
		/// </summary>
		private static void SetMetaData(DataObject dob, MetaDataList mdList) {
			foreach (MetaData md in mdList) {
				bool exist = false, differentType = false, linked = false;
				foreach (MetaData metadata in DataFactory.Instance.MetaData) {
					if (metadata.Name == md.Name) {
						differentType = true;
						if (metadata.MetaDataType.MetaDataTypeId != md.MetaDataType.MetaDataTypeId || metadata.MustBeEntered != md.MustBeEntered || metadata.DefaultShow != md.DefaultShow || metadata.UseAsAltText != md.UseAsAltText) {
							break;
						}
						exist = true;
						// A field already on the image keeps its current value.
						if (dob.MetaData.Contains(metadata)) {
							break;
						}
						dob.MetaData.Add(metadata);
						// The value is set on the entry just appended, i.e. the last one.
						dob.MetaData[dob.MetaData.Count-1].Value = md.Value;
						SetAlbumMetaData(dob.Album, metadata);
						DataFactory.Instance.UpdateImageMetadata(dob.Id, dob.MetaData);
						break;
					}
				}
				if (!exist) {
					if (differentType) {
						bool done = false; int n = 0;
						// A clashing name gets "_imported", then "_imported1", "_imported2" and so
						// on; for "Photographer" the first free or matching name is used.
						md.Name = md.Name + "_imported"; string name = md.Name;
						while(!done) {
							done = true;
							foreach (MetaData metadata in DataFactory.Instance.MetaData) {
								if (metadata.Name == md.Name) {
									// A field with the candidate name is reused when its type,
									// description, MustBeEntered and UseAsAltText all match;
									// otherwise the next suffix is tried.
									if (metadata.MetaDataType.MetaDataTypeId == md.MetaDataType.MetaDataTypeId && metadata.Description == md.Description && metadata.MustBeEntered == md.MustBeEntered && metadata.UseAsAltText == md.UseAsAltText) {
										if (!dob.MetaData.Contains(metadata)) {
											dob.MetaData.Add(metadata);
											dob.MetaData[dob.MetaData.Count-1].Value = md.Value;
											SetAlbumMetaData(dob.Album, metadata);
											DataFactory.Instance.UpdateImageMetadata(dob.Id, dob.MetaData);
										}
										linked = true;
										break;
									}
									done = false; n++; md.Name = name + n;
									break;
								}
							}
						}
					}
	
					if (!linked) {
						// Created with id -1, then looked up by name in the reloaded list to
						// obtain the stored instance.
						MetaData newMetadata = new MetaData(-1, md.Name, md.Description, md.MustBeEntered, md.AlbumMustBeEntered, md.UseAsAltText, md.UseAsSystemAltText, false, md.MetaDataType.MetaDataTypeId, -1);
						DataFactory.Instance.UpdateMetaData(newMetadata);
						MetaDataList metaData = DataFactory.Instance.MetaData;
						foreach (MetaData metadata in metaData) {
							if (metadata.Name == newMetadata.Name) {
								newMetadata = metadata;
							}
						}
						dob.MetaData.Add(newMetadata);
						dob.MetaData[dob.MetaData.Count-1].Value = md.Value;
						DataFactory.Instance.UpdateImageMetadata(dob.Id, dob.MetaData);
						SetAlbumMetaData(dob.Album, newMetadata);
					}
				}
			}
		}

		/// <summary>
		/// Adds the field to the album's list only if it is missing, and saves the album only then.
		/// </summary>
		private static void SetAlbumMetaData(Album album, MetaData md) {
			if (!album.MetaData.Contains(md)) {
				album.MetaData.Add(md);
				DataFactory.Instance.UpdateAlbum(album);
			}
		}

		/// <summary>
		/// Walks the path from the root album, matching child names without case and creating each
		/// missing level; "/Events/Summer" gives root, then Events, then Summer, and returns the id
		/// of the last album.
		/// </summary>
		private static int ImportAlbum(string albumPath) {
			// The leading slash is dropped so the first segment is not empty.
			if(albumPath.StartsWith("/")) {
				albumPath = albumPath.Substring(1);
			}

			Album albumParent = DataFactory.Instance.RootAlbum;
			Album album;
			string[] albumHierarchy = albumPath.Split('/');
			
			for (int i=0; i<albumHierarchy.Length; i++) {
				bool found = false;
				foreach (Album alb in albumParent.ChildAlbums) {
					if (alb.Name.ToLower() == albumHierarchy[i].ToLower()) {
						albumParent = alb;
						found = true;
						break;
					}
				}
				if (!found) {
					int id = albumParent.Id;
					album = new Album(albumHierarchy[i], 0);
					album.ParentAlbumId = id;
					DataFactory.Instance.UpdateAlbum(album);
					albumParent = album;
				}
			}

			return albumParent.Id;
		}

		/// <summary>
		/// Returns -1 for a null format. A user format with the same name and identical settings is
		/// reused; otherwise the format is saved under its own name or a "_imported" name with a
		/// numeric suffix.
		/// </summary>
		private int ImportConversionFormat(ConversionFormat cf) {
			if(cf != null) {
				// Works on a clone of the user formats, so the site's list is only read while
				// names are compared.
				ConversionFormatList cfFormats = DataFactory.Instance.AllConversionFormats.UserFormats.Clone() as ConversionFormatList;

				if(cfFormats == null) {
					cfFormats = new ConversionFormatList();
				}

				bool sameName = false;
				foreach(ConversionFormat lcf in cfFormats) {
					if(lcf.Name == cf.Name) {
						sameName = true;

						if (lcf.ConversionFormatType != cf.ConversionFormatType ||
							lcf.Width != cf.Width ||
							lcf.Height != cf.Height ||
							lcf.DPI != cf.DPI ||
							lcf.CompressionQuality != cf.CompressionQuality ||
							lcf.KeepAspectRatio != cf.KeepAspectRatio ||
							lcf.UnsharpMask != cf.UnsharpMask ||
							lcf.ICCProfile != cf.ICCProfile) {

							break;
						}

						return lcf.ConversionFormatId;
					}
				}

				// Find a good cf-name
				if(sameName) {
					bool found = false;
					int n = 0;
					// Renaming changes the name on the passed object itself; "Thumb" becomes
					// "Thumb_imported", then "Thumb_imported1" if that name is taken as well.
					cf.Name = cf.Name + "_imported";

					string name = cf.Name;
					while(!found) {
						found = true;
						foreach(ConversionFormat lcf in cfFormats) {
							if(lcf.Name == cf.Name) {
								found = false; n++; cf.Name = name + n;
								break;
							}
						}
					}
				}

				ConversionFormat newFormat = new ConversionFormat(-1, cf.Name, cf.ConversionFormatType, cf.Height, cf.Width, cf.DPI, cf.KeepAspectRatio, cf.UnsharpMask, false, cf.ICCProfile, cf.CompressionQuality);
				DataFactory.Instance.SetConversionFormat(newFormat);

				// Returns whatever id the new format holds after SetConversionFormat; the import
				// handler applies it only when positive.
				return newFormat.ConversionFormatId;
			}

			return -1;
		}
	}
}
