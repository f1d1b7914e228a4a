/*
 * Hooks the image store into the CMS as an HTTP module. On the first Init it subscribes to page
 * create, save, saving and delete events, to URL and HTML rewrite set-up events and to property
 * export and import events, and then makes sure five scheduled jobs exist. Saving a page turns
 * pixel sizes found on img tags in long-string properties into size settings on the image URLs.
 * Saved or created pages have their image references collected from every property and compared
 * with the stored list, so only added and removed references are written. Mirroring property
 * events are handed to a lazily created Mirroring object, with the mirroring exporter and importer
 * reached by reflection on the EPiServer.Enterprise assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Se.AlteTec;
using Se.AlteTec.Text;
using ImageStoreNET.Classes.Data;
using Se.AlteTec.Web.MILHtml;
using ImageStoreNET.Classes.Util;
using Se.AlteTec.Web.HTMLElements;
using ImageStoreNET.Developer.WebControls;
using EPiServer;
using EPiServer.Core;
using EPiServer.SpecializedProperties;
using System.Web;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using ImageStoreNET.CMS;
using EPiServer.Core.Transfer;
using EPiServer.Web;
using QuasaRo.EPiServer5.Data;
using DataFactory = EPiServer.DataFactory;
using UrlBuilder = ImageStoreNET.Classes.Util.UrlBuilder;
namespace ImageStoreNET
{
	public class PluginStartup : IHttpModule
	{

		/// <summary>
		/// Shared by every module instance in the application domain and only ever 0 or 1. It
		/// becomes 1 for the one instance that goes on to register handlers, and returns to 0 when
		/// that instance is disposed.
		/// </summary>
		private static int _instanceCount = 0;
		/// <summary>
		/// Guards the check-and-increment in Init and the check-and-decrement in Dispose, so two
		/// instances starting at once cannot both register the static event handlers.
		/// </summary>
		private static object _instanceCountLocker = new object();
		/// <summary>
		/// The delegates are kept in fields so Dispose can remove the same handlers. A null value
		/// marks an instance that returned early from Init and never registered anything.
		/// </summary>
		private PageEventHandler QuasaRo_OnDeletedPageHandler;
		private PageEventHandler QuasaRo_OnSavedPageHandler;
        private PageEventHandler QuasaRo_OnSavePageHandler;

		/// <summary>
		/// Created on first use by the import and export forwarders and kept for the life of this
		/// module instance.
		/// </summary>
		private QuasaRo.EPiServer5.Data.Mirroring _mirroringHandler;
		public QuasaRo.EPiServer5.Data.Mirroring MirroringHandler
		{
			get
			{
				if (_mirroringHandler == null)
				{
					_mirroringHandler = new QuasaRo.EPiServer5.Data.Mirroring();
				}
				return _mirroringHandler;
			}
		}
		/// <summary>
		/// ASP.NET can call Init on several module instances. Every instance after the first
		/// returns at once, so page and rewrite handlers are never attached twice. Attaching them
		/// twice would, for example, run UpdateUsedImages twice for each save.
		/// </summary>
		public void Init(HttpApplication objApp)
		{
			lock (_instanceCountLocker)
			{
				if (_instanceCount == 0)
				{
					_instanceCount++;
				}
				else
				{
					return;
				}
			}
			UrlRewriteModule.HttpRewriteInit += new EventHandler<UrlRewriteEventArgs>(UrlRewriteModule_RewriteInit);
			HtmlRewriteToExternal.HtmlRewriteInit += new EventHandler<HtmlRewriteEventArgs>(HtmlRewriteToExternal_HtmlRewriteInit);
			
			QuasaRo_OnDeletedPageHandler = new PageEventHandler(this.QuasaRo_OnDeletedPage);
			QuasaRo_OnSavedPageHandler = new PageEventHandler(this.QuasaRo_OnSavedPage);
			QuasaRo_OnSavePageHandler = new PageEventHandler(this.QuasaRo_OnSavingPage);

			// CreatedPage and SavedPage share one handler, so a new page has its image references
			// recorded the same way as an edited one.
			DataFactory.Instance.CreatedPage += QuasaRo_OnSavedPageHandler;
			DataFactory.Instance.SavedPage += QuasaRo_OnSavedPageHandler;
			DataFactory.Instance.DeletedPage += QuasaRo_OnDeletedPageHandler;
			// SavingPage is the one page event whose handler writes back into page properties,
			// replacing img src values in long-string HTML.
			DataFactory.Instance.SavingPage += QuasaRo_OnSavePageHandler;

			

			// Handle mirroring events if enabled.
				EPiServer.Enterprise.DataExporter.ExportPropertyEvent += new EventHandler<TransformPropertyEventArgs>(DataExporter_ExportPropertyEvent);
				
				// The importer events are only hooked when the store is set to export its
				// properties. Reading MirroringDataExporterObj and MirroringDataImporterObj below
				// constructs those objects through reflection.
				if (ImageStoreNET.Classes.Data.DataFactory.Instance.ExportQuasaRoProperties)
				{
					EPiServer.Enterprise.DataImporter.ImportPropertyEvent += new EventHandler<TransformPropertyEventArgs>(DataImporter_ImportPropertyEvent);
				
					// Handle events from the provider where EPiServer is connected using Mirroring.
					ExportPropertyEvent.AddEventHandler(MirroringDataExporterObj, new EventHandler<TransformPropertyEventArgs>(DataExporter_ExportPropertyEvent));
					// EventInfo.AddEventHandler attaches to the specific cached exporter and
					// importer instances. Those objects are kept in fields so that Dispose
					// detaches from the same ones.
					ImportPropertyEvent.AddEventHandler(MirroringDataImporterObj, new EventHandler<TransformPropertyEventArgs>(DataImporter_ImportPropertyEvent));
				}

			// The maintenance jobs are registered, or repaired, once each time the module starts.
			RegisterScheduleJobs();
		}

        /// <summary>
        /// Only the instance that registered handlers undoes them and lowers the count back to 0,
        /// which lets a later Init register again.
        /// </summary>
        public void Dispose()
		{
			lock (_instanceCountLocker)
			{
				// An instance that returned early in Init set no handlers and holds no count.
				if (_instanceCount == 0 || QuasaRo_OnSavedPageHandler == null)
				{
					return;
				}
				else
				{
					_instanceCount--;
				}
			}

			// Removing a freshly built delegate works because delegates compare equal when their
			// target and method match, so each line unsubscribes the handler Init added.
			UrlRewriteModule.HttpRewriteInit -= new EventHandler<UrlRewriteEventArgs>(UrlRewriteModule_RewriteInit);
			HtmlRewriteToExternal.HtmlRewriteInit -= new EventHandler<HtmlRewriteEventArgs>(HtmlRewriteToExternal_HtmlRewriteInit);
			DataFactory.Instance.CreatedPage -= QuasaRo_OnSavedPageHandler;
			DataFactory.Instance.SavedPage -= QuasaRo_OnSavedPageHandler;
			DataFactory.Instance.DeletedPage -= QuasaRo_OnDeletedPageHandler;
			DataFactory.Instance.SavingPage -= QuasaRo_OnSavePageHandler;

			EPiServer.Enterprise.DataExporter.ExportPropertyEvent -= new EventHandler<TransformPropertyEventArgs>(DataExporter_ExportPropertyEvent);
			// Uses the same condition as Init, so the reflection-attached handlers are removed
			// from the same cached exporter and importer.
			if (ImageStoreNET.Classes.Data.DataFactory.Instance.ExportQuasaRoProperties)
			{
				EPiServer.Enterprise.DataImporter.ImportPropertyEvent -= new EventHandler<TransformPropertyEventArgs>(DataImporter_ImportPropertyEvent);

				ExportPropertyEvent.RemoveEventHandler(MirroringDataExporterObj, new EventHandler<TransformPropertyEventArgs>(DataExporter_ExportPropertyEvent));
				ImportPropertyEvent.RemoveEventHandler(MirroringDataImporterObj, new EventHandler<TransformPropertyEventArgs>(DataImporter_ImportPropertyEvent));
			}
		}

		/// <summary>
		/// Builds the full list of image references that this page version now holds, one entry per
		/// hit with -1 in the id slot. It then compares that list with the stored list, so
		/// unchanged entries are neither rewritten nor cleared.
		/// </summary>
		private void UpdateUsedImages(PageData page)
		{
			int pageId = page.PageLink.ID;
			int workId = page.PageLink.WorkID;
			UsedImageList images = new UsedImageList();
			UsedImageList oldImages = new UsedImageList();

			// Fills oldImages with the references already stored for this page id and version.
			ImageStoreNET.Classes.Data.DataFactory.Instance.GetUsedImages(pageId, workId, oldImages);

			for (int i = 0; i < page.Property.Count; i++)
			{
				PropertyData pd = page.Property[i];
				int pd_PageDefinitionId = pd.PageDefinitionID;
				if (pd.IsPropertyData)
				{
					// Properties that report their own URL list are handled before any type test.
					// Only URLs that parse to an image id above 0 are recorded.
					if (pd is IQuasaRoTraceableContent)
					{
						IQuasaRoTraceableContent iQuasaRoData = pd as IQuasaRoTraceableContent;

						List<string> usedURLs = iQuasaRoData.UsedFileURLList;

						if (usedURLs != null && usedURLs.Count > 0)
						{
							foreach (string url in usedURLs)
							{
								ImageStoreNET.Classes.Util.UrlBuilder urlb = ImageStoreNET.Classes.Util.UrlBuilder.ParseUrl(url);
								if (urlb != null && urlb.Id > 0)
								{
									images.Add(new UsedImage(-1, pageId, workId,
										pd_PageDefinitionId,
										urlb.Id,
										url));
								}
							}
						}
					}
					else if (pd is ImageType)
					{
						// The value is scanned as text for image references. A null value becomes
						// an empty string, so the scan still runs.
						object tValue = pd.Value;
						string parseData = "";
						if (tValue != null)
						{
							parseData = tValue.ToString();
						}
						AddUsedImages(images, parseData, pageId, workId, pd_PageDefinitionId);
					}
					// The order between the "sibling" types (one is derived from the other) is
					// VERY important otherwise the casting goes wrong
					else if (pd is PropertyQuasaRoFileList)
					{
						// The value is a comma-separated list of image ids. Each token becomes one
						// entry with an empty URL.
						PropertyQuasaRoFileList pQuasaRoList = (PropertyQuasaRoFileList)pd;
						object tValue = pQuasaRoList.Value;
						string imageIds = "";
						if (tValue != null)
							imageIds = tValue.ToString();
						StringTokenizerFactory tf = new StringTokenizerFactory();
						string[] allIds = tf.Tokenize(imageIds, new string[] { "," }).Split();
						foreach (string t_imageId in allIds)
						{
							int intImageId = 0;
							try
							{
								intImageId = Int32.Parse(t_imageId);
							}
							catch (Exception)
							{ // Not an integer id
							}
							// For a token "12", image 12 is recorded. For a token "abc",
							// Int32.Parse throws, the id stays 0 and nothing is added.
							if (intImageId != 0)
							{
								images.Add(new UsedImage(-1, pageId, workId,
									pd_PageDefinitionId,
									intImageId,
									""));
							}
						}
					}
					else if (pd is PropertyLongString)
					{
						// Reached only by long strings that are neither ImageType nor
						// PropertyQuasaRoFileList. Their whole text is scanned for image
						// references.
						PropertyLongString pLongString = (PropertyLongString)pd;
						object tValue = pLongString.Value;
						string parseData = "";
						if (tValue != null)
						{
							parseData = tValue.ToString();
						}
						AddUsedImages(images, parseData, pageId, workId, pd_PageDefinitionId);
					}
					else if (pd is PropertyImageUrl)
					{
						// PropertyImageUrl is handled as a PropertyString, and its value is
						// scanned the same way as rich text.
						PropertyString pNewImageURL = (PropertyString)pd;
						string parseString = "";
						if (pNewImageURL != null)
						{
							object tValue = pNewImageURL.Value;
							if (tValue != null)
								parseString = tValue.ToString();
						}
						AddUsedImages(images, parseString, pageId, workId, pd_PageDefinitionId);
					}
					else if (pd is PropertyQuasaRoFile)
					{
						// The value holds a single image id. An empty or non-numeric value makes
						// Int32.Parse throw, leaving 0, so nothing is recorded.
						PropertyNumber pQuasaRoImage = (PropertyNumber)pd;
						string intString = "";
						if (pQuasaRoImage != null)
						{
							object tValueObj = pQuasaRoImage.Value;
							if (tValueObj != null)
								intString = tValueObj.ToString();
						}
						int intValue = 0;
						try
						{
							intValue = Int32.Parse(intString);
						}
						catch (Exception)
						{ // Not an integer
						}

						if (intValue != 0)
						{
							images.Add(new UsedImage(-1,
								pageId,
								workId,
								pd_PageDefinitionId,
								intValue,
								""));
						}
					}
					else if (pd is PropertyString)
					{
						// Catch-all for the remaining string properties. It is tested last, so the
						// more specific types above are matched first.
						PropertyString pString = (PropertyString)pd;
						object tValue = pString.Value;
						string parseData = "";
						if (tValue != null)
						{
							parseData = tValue.ToString();
						}
						AddUsedImages(images, parseData, pageId, workId, pd_PageDefinitionId);
					}
				}
			}

			// A stored reference matched by page, version, property, URL and image is unchanged, so
			// it is dropped from both lists; i is stepped back because RemoveAt shifts the next item
			// into this slot.
			for (int i = 0; i < oldImages.Count; i++)
			{
				UsedImage oldImage = oldImages[i];
				UsedImage foundImage = images.GetMatchingImage(-1, // Id
					oldImage.PageId,
					oldImage.WorkPageId,
					oldImage.PageDefinitionId,
					oldImage.Url);

				// A match needs both the lookup hit and the same image id. If a property keeps its
				// URL but now points at another image, both entries survive: the old one goes to
				// ClearUsedImages and the new one goes to UpdateUsedImages.
				if (foundImage != null && foundImage.ImageId == oldImage.ImageId)
				{
					images.Remove(foundImage);
					oldImages.RemoveAt(i);
					i--;
				}
			}

			// Only entries left after the comparison are passed on. Example: stored {A, B} and
			// current {B, C} leave C to be written and A to be cleared for this page and version.
			ImageStoreNET.Classes.Data.DataFactory.Instance.UpdateUsedImages(images);
			ImageStoreNET.Classes.Data.DataFactory.Instance.ClearUsedImages(pageId, workId, oldImages);
		}

		/// <summary>
		/// The delete handler passes -1 as the version. The null list here differs from
		/// UpdateUsedImages, which passes the stale entries it found.
		/// </summary>
		private void DeleteUsedImages(int pageId, int workPageId)
		{
			ImageStoreNET.Classes.Data.DataFactory.Instance.ClearUsedImages(pageId, workPageId, null);
		}

		/// <summary>
		/// Each reference found by UrlBuilder in the text becomes one entry with its image id. The
		/// URL is stored as url.ToString(), which is the form later comparisons match against.
		/// </summary>
		public void AddUsedImages(UsedImageList images, string parseData, int pageId, int workPageId, int pageDefinitionId)
		{
			UrlBuilder[] tImages = UrlBuilder.ParseDataForImageReferences(parseData);
			foreach (UrlBuilder url in tImages)
			{
				images.Add(new UsedImage(-1,
					pageId,
					workPageId,
					pageDefinitionId,
					url.Id,
					url.ToString()));
			}
		}

		/// <summary>
		/// Each call gives a job type, a name whose copies count as duplicates, a default interval,
		/// a fallback display name and a start delay. The delays of 5 to 25 minutes stagger the
		/// first runs. The method always returns true.
		/// </summary>
		private bool RegisterScheduleJobs()
        {
            FixScheduleJob("ImageStoreNET.Scheduler.ConversionJob", "QuasaRo_ConversionJob", ScheduledIntervalType.Days, 1, "QuasaRo conversion job", 5);
            FixScheduleJob("ImageStoreNET.Scheduler.ImportJob", "QuasaRo_ImportJob", ScheduledIntervalType.Weeks, 5, "QuasaRo import job", 10);
            FixScheduleJob("ImageStoreNET.Scheduler.CleanupJob", "QuasaRo_CleanupJob", ScheduledIntervalType.Hours, 1, "QuasaRo Cleanup Job", 15);
            FixScheduleJob("ImageStoreNET.Scheduler.ArchiverNotificationJob", "QuasaRo_ArchiverNotificationJob", ScheduledIntervalType.Hours, 1, "QuasaRo archiver notification job", 20);
			FixScheduleJob("ImageStoreNET.Scheduler.ShoppingJob", "QuasaRo_ShoppingJob", ScheduledIntervalType.Weeks, 2, "QuasaRo shopping job", 25);
			return true;
		}

		/// <summary>
		/// Matches jobs by type name only, then settles on one job. With several matches, copies
		/// that have no name or are named oldName are deleted from the scheduler store, and of
		/// those left the last is kept for checking. A single job only has blank settings filled in
		/// and its method set to Execute. Example: two matches, one named oldName and one with a
		/// translated name, delete the first and keep the second.
		/// </summary>
		private void FixScheduleJob(string typename, string oldName, ScheduledIntervalType intervalType, int intervalLength, string translateFallbackName, int nextExecInMinutes)
        {
            ScheduledJobCollection tsc = ScheduledJob.List();

            ScheduledJobCollection sjc = new ScheduledJobCollection();
            foreach (ScheduledJob sj in tsc)
            {
                if (sj.TypeName.Equals(typename))
                    sjc.Add(sj);
            }

            if (sjc.Count > 1)
            {
                // Remove duplicates.
                for (int i = 0; i < sjc.Count; i++)
                {
                    var job = sjc[i];
                    if (job.Name == null || job.Name.Equals(oldName))
                    {
                        new SchedulerDB().Remove(job.ID);
                        sjc.RemoveAt(i);
                        i--;
                    }
                }
                while (sjc.Count > 1)
                    sjc.RemoveAt(0);
            }
            // Zero interval length, no interval type and a NextExecution of DateTime.MinValue
            // count as unset. Save is called only if something was filled in.
            if (sjc.Count == 1)
            {
                // Validate settings...
                ScheduledJob job = sjc[0];
                bool changed = false;
                if (job.IntervalLength == 0)
                {
                    job.IntervalLength = intervalLength;
                    changed = true;
                }
                if (job.IntervalType == ScheduledIntervalType.None)
                {
                    job.IntervalType = intervalType;
                    changed = true;
                }
                if (!job.MethodName.Equals("Execute"))
                {
                    job.MethodName = "Execute";
                    changed = true;
                }

                if (job.NextExecution == DateTime.MinValue)
                {
                    job.NextExecution = DateTime.Now.AddMinutes(nextExecInMinutes);
                    changed = true;
                }

                if (changed)
                    job.Save();

                return;
            }
            // Reached when no job of this type exists, and also when duplicate removal deleted
            // every match. A fresh enabled static Execute job then replaces them.
            ScheduledJob tscj = new ScheduledJob();
            tscj.MethodName = "Execute";
            tscj.AssemblyName = "ImageStoreNET";
            tscj.TypeName = typename;
            tscj.IsEnabled = true;
            tscj.IntervalLength = intervalLength;
            tscj.IntervalType = intervalType;
            tscj.IsStaticMethod = true;
            // The display name is looked up under a key built from the type name, falling back to
            // the given text for EN.
            tscj.Name =
                LanguageManager.Instance.TranslateFallback(
                "/ImageStoreEPi/Scheduler/" + typename + "/displayname", translateFallbackName, "EN");
            tscj.NextExecution = DateTime.Now.AddMinutes(nextExecInMinutes);
            tscj.Save();
        }


		/// <summary>
		/// Each URL rewrite module announces itself through this static event. The same handler is
		/// attached for both the external and internal rewrite directions.
		/// </summary>
		void UrlRewriteModule_RewriteInit(object sender, UrlRewriteEventArgs e)
		{
			UrlRewriteModule module = (UrlRewriteModule)sender;
			module.HttpRewritingToExternal += new EventHandler<UrlRewriteEventArgs>(urlRewriteModule_Handler);
			module.HttpRewritingToInternal += new EventHandler<UrlRewriteEventArgs>(urlRewriteModule_Handler);
		}

		/// <summary>
		/// HTML rewriters announce themselves the same way. A sender of another type is ignored.
		/// </summary>
		void HtmlRewriteToExternal_HtmlRewriteInit(object sender, HtmlRewriteEventArgs e)
		{
			HtmlRewriteToExternal htmlModule = sender as HtmlRewriteToExternal;
			if (htmlModule == null)
				return;

			htmlModule.HtmlRewritingUrl += new EventHandler<UrlRewriteEventArgs>(urlRewriteModule_Handler);
		}

		/// <summary>
		/// Paths are lowercased before the checks. For example, "/ImageStoreNET/x.aspx" becomes
		/// "/imagestorenet/x.aspx", matches the first check, and its rewriting is cancelled. A null
		/// URL or path leaves the event untouched.
		/// </summary>
		void urlRewriteModule_Handler(object sender, UrlRewriteEventArgs e)
		{
			if (e.Url != null)
			{
				string absPath = e.Url.Path;
				if (absPath == null)
					return;
                absPath = absPath.ToLower();
				if (absPath.Contains("/imagestorenet/"))
				{
					e.Cancel = true;
					return;
				}

				if (absPath.Contains("/quasaro/images/"))
				{
					e.Cancel = true;
					return;
				}
			}
		}

		public void QuasaRo_OnDeletedPage(object sender, PageEventArgs e)
		{
			DeleteUsedImages(e.PageLink.ID, -1);
		}

		/// <summary>
		/// When the event carries no page, the page is loaded by its link with
		/// AccessLevel.NoAccess. If no page can be found, nothing is recorded.
		/// </summary>
		public void QuasaRo_OnSavedPage(object sender, PageEventArgs e)
		{
			PageData page = e.Page;
			if (page == null)
			{
				page = DataFactory.Instance.GetPage(e.PageLink, EPiServer.Security.AccessLevel.NoAccess);
			}
			if (page != null)
				UpdateUsedImages(page);
		}

        public void QuasaRo_OnSavingPage(object sender, PageEventArgs e)
        {
            // Any exception ends the scan silently. Properties rewritten before the failure keep
            // their new values.
            try
            {
                // Get the current page (if just being created it will not otherwise be known..)
                var page = e.Page ?? DataFactory.Instance.GetPage(e.PageLink);

                if (page == null)
                    return;


                // AllowOverrideMaxImageSize sets both limits to 0, and a limit of 0 switches off
                // the clamping in the style branch below.
                int maximumHeight = ImageStoreNET.Classes.Data.DataFactory.Instance.MaxImageHeight;
                int maximumWidth = ImageStoreNET.Classes.Data.DataFactory.Instance.MaxImageWidth;
                if (ImageStoreNET.Classes.Data.DataFactory.Instance.AllowOverrideMaxImageSize)
                {
                    maximumHeight = 0;
                    maximumWidth = 0;
                }
                for (int pi = 0; pi < page.Property.Count; pi++)
                {
                    var prop = page.Property[pi];

                    if (prop.IsPropertyData)
                    {
                        // ImageType and PropertyImageList are excluded even when they are long
                        // strings. Only other long strings are parsed as HTML.
                        if (!((prop is ImageType) || (prop is PropertyImageList)) && prop is PropertyLongString)
                        {
                            PropertyLongString pLongString = prop as PropertyLongString;

                            object tValue = pLongString.Value;
                            string htmlText = "";
                            if (tValue != null)
                            {
                                htmlText = tValue.ToString();
                            }

                            HtmlParser parser = new HtmlDomainTreeParser();
                            HtmlDocument htmlDocument = parser.Parse(htmlText);

                            var nodes = htmlDocument.Nodes.FindByName("img", true);
                            // A property without img tags is skipped and keeps its original text.
                            if (nodes == null || nodes.Count == 0)
                                continue;

                            bool propChanged = false;
                            for (int i = 0; i < nodes.Count; i++)
                            {
                                bool imgChanged = false;

                                HtmlNode node = nodes[i];
                                HtmlElement htmlElement = node as HtmlElement;
                                if (htmlElement == null)
                                    continue;
                                var srcAttr = htmlElement.Attributes["src"];
                                if (srcAttr == null)
                                    continue;

                                // Only img tags whose src parses as an image store URL are
                                // touched.
                                UrlBuilder url = UrlBuilder.ParseUrl(srcAttr.Value);
                                if (url == null)
                                    continue;

                                var styleAttr = htmlElement.Attributes["style"];
                                int newWidth = -1;
                                int newHeight = -1;

                                string widthValue = null;
                                string heightValue = null;

                                if (styleAttr != null)
                                {
                                    string styleValue = styleAttr.Value;
                                    if (styleValue != null)
                                    {
                                        styleValue = styleValue.ToLower();
                                        if (styleValue.IndexOf("width") > -1 || styleValue.IndexOf("height") > -1)
                                        {
                                            Se.AlteTec.Web.HTMLElements.BeldaviaHTMLStyleList styleList = Se.AlteTec.Web.HTMLElements.BeldaviaHTMLStyleList.Parse(styleValue);
                                            widthValue = styleList.GetValueByName("width");
                                            heightValue = styleList.GetValueByName("height");
                                        }
                                    }
                                }
                                // Sizes from the style win. The width and height attributes are
                                // read only when the style gives neither value.
                                if (widthValue != null || heightValue != null)
                                {

                                    // Only px values count. "width: 300px" yields 300, which
                                    // becomes 200 when the maximum width is 200. "width: 50%"
                                    // leaves the width alone but still stops the attribute branch
                                    // from running.
                                    if (widthValue != null && widthValue.ToLower().IndexOf("px") > -1)
                                    {
                                        widthValue = widthValue.ToLower().Replace("px", "");
                                        newWidth = StringUtil.ToInt32(widthValue, -1);
                                        if (newWidth > -1)
                                        {
                                            imgChanged = true;
                                            if (maximumWidth > 0 && newWidth > maximumWidth)
                                                newWidth = maximumWidth;
                                            url.Width = newWidth;
                                        }
                                    }
                                    if (heightValue != null && heightValue.ToLower().IndexOf("px") > -1)
                                    {
                                        heightValue = heightValue.ToLower().Replace("px", "");
                                        newHeight = StringUtil.ToInt32(heightValue, -1);
                                        if (newHeight > -1)
                                        {
                                            imgChanged = true;
                                            if (maximumHeight > 0 && newHeight > maximumHeight)
                                                newHeight = maximumHeight;
                                            url.Height = newHeight;
                                        }
                                    }
                                }
                                else
                                {
                                    // Only positive attribute values are applied, and here they go
                                    // to the URL as given. A missing or non-positive value leaves
                                    // that dimension unset.
                                    var widthAttr = htmlElement.Attributes["width"];
                                    if (widthAttr != null)
                                        newWidth = StringUtil.ToInt(widthAttr.Value);

                                    var heightAttr = htmlElement.Attributes["height"];
                                    if (heightAttr != null)
                                        newHeight = StringUtil.ToInt(heightAttr.Value);

                                    if (newWidth > 0)
                                    {
                                        url.Width = newWidth;
                                        imgChanged = true;
                                    }

                                    if (newHeight > 0)
                                    {
                                        url.Height = newHeight;
                                        imgChanged = true;
                                    }
                                }

                                if (imgChanged)
                                {
                                    propChanged = true;
                                    // With PreserveAspectRatio off, the URL carries the sizes
                                    // exactly as set. The rebuilt URL replaces src in the parsed
                                    // document.
                                    url.PreserveAspectRatio = false;
                                    srcAttr.Value = url.ToString();
                                }
                            }

                            if (propChanged)
                            {
                                // The property is re-serialised from the parsed document only when
                                // at least one img changed, so HTML with no changes keeps its
                                // original text.
                                pLongString.Value = htmlDocument.HTML;
                            }
                        }
                    }
                }
            }
            catch
            { // If something goes wrong we just ignore it so page saving still works.
            }
        }

		#region Mirroring data l33tness.... (Mind the Gap :-) )

		/// <summary>
		/// Both mirroring directions are forwarded to the one Mirroring object held by this module
		/// instance.
		/// </summary>
		void DataImporter_ImportPropertyEvent(object sender, TransformPropertyEventArgs e)
		{
			MirroringHandler.DataImporter_ImportPropertyEvent(sender, e);
		}

		void DataExporter_ExportPropertyEvent(object sender, TransformPropertyEventArgs e)
		{
			MirroringHandler.DataExporter_ExportPropertyEvent(sender, e);
		}

		EventInfo _exportPropertyEvent;

		/// <summary>
		/// Looks up the event metadata by name on the mirroring exporter type. Any failure, such as
		/// a missing assembly or type, is rethrown wrapped in a message that names this property.
		/// </summary>
		EventInfo ExportPropertyEvent
		{
			get
			{
				if (_exportPropertyEvent == null)
				{
					try
					{
						// Get the class instance only to find out the names.
						Assembly ePiEnt = Assembly.Load("EPiServer.Enterprise");
						Type t = ePiEnt.GetType("EPiServer.Enterprise.Mirroring.MirroringDataExporter");

						_exportPropertyEvent = t.GetEvent("ExportPropertyEvent");
					}
					catch (Exception ex)
					{
						throw new Exception("Error initializing ExportPropertyEvent in PluginStartup", ex);
					}
				}
				return _exportPropertyEvent;
			}
		}

		EventInfo _importPropertyEvent;

		/// <summary>
		/// Same lookup as ExportPropertyEvent, but for the importer type and its
		/// ImportPropertyEvent.
		/// </summary>
		EventInfo ImportPropertyEvent
		{
			get
			{
				if (_importPropertyEvent == null)
				{
					try
					{
						// Get the class instance only to find out the names.
						Assembly ePiEnt = Assembly.Load("EPiServer.Enterprise");
						Type t = ePiEnt.GetType("EPiServer.Enterprise.Mirroring.MirroringDataImporter");

						_importPropertyEvent = t.GetEvent("ImportPropertyEvent");
					}
					catch (Exception ex)
					{
						throw new Exception("Error initializing ImportPropertyEvent in PluginStartup", ex);
					}
				}
				return _importPropertyEvent;
			}
		}

		/// <summary>
		/// The exporter is built by reflection through its constructor that takes a
		/// DestinationFactory. It is cached so Dispose detaches from the same object Init attached
		/// to.
		/// </summary>
		object _mirroringDataExporterObj;
		object MirroringDataExporterObj
		{
			get
			{
				if (_mirroringDataExporterObj == null)
				{
					try
					{
						Type exporterType = EPiServerEnterpriseAssembly.GetType("EPiServer.Enterprise.Mirroring.MirroringDataExporter");
						EPiServer.Enterprise.Mirroring.DestinationFactory factory = new EPiServer.Enterprise.Mirroring.DestinationFactory();
						Type[] tTypes = new Type[] { factory.GetType() };
						ConstructorInfo ci = exporterType.GetConstructor(tTypes);
						object[] oArg = new object[] { factory };
						_mirroringDataExporterObj = ci.Invoke(oArg);
					}
					catch (Exception ex)
					{
						throw new Exception("Error initializing MirroringDataExporterObj in PluginStartup", ex);
					}
				}
				return _mirroringDataExporterObj;
			}
		}
		object _mirroingDataImporterObj;
		/// <summary>
		/// The importer is created through its parameterless constructor and cached so that Init
		/// and Dispose use the same object.
		/// </summary>
		object MirroringDataImporterObj
		{
			get
			{
				if (_mirroingDataImporterObj == null)
				{
					Type importerType = EPiServerEnterpriseAssembly.GetType("EPiServer.Enterprise.Mirroring.MirroringDataImporter");
					_mirroingDataImporterObj = Activator.CreateInstance(importerType);
				}
				return _mirroingDataImporterObj;
			}
		}

		/// <summary>
		/// Loaded by name once per module instance and used by the exporter and importer object
		/// getters.
		/// </summary>
		Assembly _ePiServerEnterpriseAssembly;
		Assembly EPiServerEnterpriseAssembly
		{
			get
			{
				if (_ePiServerEnterpriseAssembly == null)
				{
					_ePiServerEnterpriseAssembly = Assembly.Load("EPiServer.Enterprise");
				}
				return _ePiServerEnterpriseAssembly;
			}
		}

		#endregion

	}
		
}
