/*
 * Drives the installer's WinForms wizard as a user would. A static constructor writes a two-site
 * list into a temp folder and points IIS_SITES at it. ResetSite recreates the site folder with a
 * minimal web.config, and OpenAtSummary clicks Next through the pages up to the summary. RunPhases
 * invokes the form's private DoWork on the test thread with a fresh BackgroundWorker and records
 * its messages. WithFilesBesideProgram lays the Files folder beside the test runner, and Close
 * marks the form finished before closing it. The tests cover page order, the summary, the phases'
 * effects on disk, the refused licence, and cancelling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Installation.Configuration;
using Installation.Controls;
using Installation.Steps;
using Mono.Unix;
using Se.AlteTec;
using Se.AlteTec.DirectoryServices.IIs;
using Se.AlteTec.Event;
using Se.AlteTec.Installation;
using Se.AlteTec.Threading;
using Xunit;

namespace Tests {
    /// <summary>
    /// The installer wizard driven through its own form and pages, against a site list and a site
    /// folder made here (the IIS stand-in reads the list named by IIS_SITES).
    /// </summary>
    public class InstallationTests {
        /// <summary>
        /// A unique temp root for each run, so runs do not see each other's files.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "installation-tests-" + Guid.NewGuid().ToString("N"));
        static readonly string Site = Path.Combine(Root, "site");

        /// <summary>
        /// Runs once before the first test, so the site list and the environment variable exist
        /// before any wizard page reads them.
        /// </summary>
        static InstallationTests() {
            Directory.CreateDirectory(Root);
            // Site paths resolve against the list's folder. Site 1 maps to the folder ResetSite
            // makes; site 2 points at a folder that is never made, for the refusal test.
            File.WriteAllText(Path.Combine(Root, "sites.xml"),
                "<sites><site id='1' serverComment='Test site' path='site' port='80' hostname=''/>" +
                "<site id='2' serverComment='Missing site' path='missing' port='80' hostname=''/></sites>");
            Environment.SetEnvironmentVariable("IIS_SITES", Path.Combine(Root, "sites.xml"));
        }

        static void ResetSite() {
            // Delete and recreate gives every wizard run an empty site holding only a web.config,
            // whose compilation setting the merge test expects to survive.
            if (Directory.Exists(Site)) Directory.Delete(Site, true);
            Directory.CreateDirectory(Site);
            File.WriteAllText(Path.Combine(Site, "web.config"), "<configuration><system.web><compilation debug='false' /></system.web></configuration>");
        }

        static T Find<T>(Control parent, string name) where T : Control {
            // Searches all descendants; if no control has the name, indexing the empty result
            // throws IndexOutOfRangeException.
            return (T)parent.Controls.Find(name, true)[0];
        }

        static void Next(Form form) {
            Find<Button>(form, "NextButton").PerformClick();
        }

        /// <summary>Goes from the welcome page to "Ready to install", with a licence file and a database.</summary>
        static global::Installation.Installation OpenAtSummary(string licenseFile) {
            ResetSite();
            global::Installation.Installation form = new global::Installation.Installation();
            // PerformClick acts only on a button that can be selected, which requires a visible
            // form, so the form is shown before any Next.
            form.Show();
            // The first two clicks pass the welcome page and the licence agreement.
            Next(form);
            Next(form);
            ComboBox sites = Find<ComboBox>(form, "EPiServerURLComboBox");
            sites.SelectedIndex = sites.FindStringExact("Test site");
            // The third click leaves the site page, the fourth the licence file page, and the
            // fifth the database page, landing on the summary.
            Next(form);
            Find<TextBox>(form, "tb_licenseFile").Text = licenseFile;
            Next(form);
            Find<TextBox>(form, "tb_database").Text = "ImageBank";
            Next(form);
            return form;
        }

        /// <summary>Runs the worker's phases on this thread; returns "title: Began/Done/Error/Warning" lines.</summary>
        static List<string> RunPhases(global::Installation.Installation form, bool cancelAfterFirstPhase) {
            List<string> lines = new List<string>();
            // A fresh worker for each run; DoWork reports through form.BGWorker, so the handler
            // hooked here sees each phase's messages.
            form.BGWorker = new BackgroundWorker();
            form.BGWorker.Message += delegate(object sender, MessageEventArgs e) {
                BackgroundWorkerMessage m = (BackgroundWorkerMessage)e;
                // Began and Done print bare; other types print the type and the message, for
                // example "Merging license file: Warning Error(6): ...".
                lines.Add(m.Title + ": " + (m.MessageType == MessageTypes.Began ? "Began" : m.MessageType == MessageTypes.Done ? "Done" : m.MessageType + " " + m.Message));
                // Cancelling at the first Done lets the cancel test check that no further phase
                // starts.
                if (cancelAfterFirstPhase && m.MessageType == MessageTypes.Done) form.BGWorker.CancelAsync();
            };
            // DoWork is private, so it is invoked by reflection with null sender and arguments,
            // running the phases synchronously on this thread.
            typeof(global::Installation.Installation).GetMethod("DoWork", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
            return lines;
        }

        /// <summary>Lays the program's Files/www beside the running program (the test runner) while action runs.</summary>
        static void WithFilesBesideProgram(Action action) {
            string files = Path.Combine(Application.StartupPath, "Files");
            // Copies only when no Files folder exists, and deletes only what it copied, so an
            // existing folder is left in place.
            bool made = !Directory.Exists(files);
            // The source is the Files folder beside the installer's assembly.
            if (made) Se.AlteTec.IO.IOUtil.CopyDirectory(Path.Combine(Path.GetDirectoryName(typeof(ConfigurationFactory).Assembly.Location), "Files"), files, true, true, new System.Collections.ArrayList());
            try {
                action();
            } finally {
                if (made) Directory.Delete(files, true);
            }
        }

        static void Close(Form form) {
            // The private installationIsFinished flag is set to true before Close, so the form
            // closes as it would after a finished install.
            typeof(global::Installation.Installation).GetField("installationIsFinished", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
            form.Close();
        }

        static string WriteLicenseFile() {
            string licenseFile = Path.Combine(Root, "license.xml");
            // A licence entry with metadata but no signature, which the merge phase refuses.
            File.WriteAllText(licenseFile, "<licenses><license name='ImageStoreNET' id='7'><metaData key='LicensedTo' value='Test' /></license></licenses>");
            return licenseFile;
        }

        static List<Type> PageOrder() {
            List<Type> pages = new List<Type>();
            // Walks NextStep from IntroStep until it reaches null, asserting that each link's
            // PreviousStep points back, so the chain is consistent in both directions.
            for (IInstallationWizardStep step = new IntroStep(); step != null; step = step.NextStep) {
                if (step.NextStep != null) Assert.Same(step, step.NextStep.PreviousStep);
                pages.Add(step.GetType());
            }
            return pages;
        }

        [Fact]
        public void PagesFollowInOrderWithTheOptionalPagesAsConfigured() {
            ConfigurationFactory settings = ConfigurationFactory.Current;
            // With the default settings, all five pages appear.
            Assert.Equal(new[] { typeof(IntroStep), typeof(LicenseAgreementStep), typeof(SelectWebSiteControl), typeof(SelectLicenseStep), typeof(SelectDatabaseControl) }, PageOrder());
            try {
                // Turning off the licence prompt drops SelectLicenseStep; turning off the custom
                // database then also drops the database page.
                settings.InstallSettings_PromptForLicenseFile = false;
                Assert.Equal(new[] { typeof(IntroStep), typeof(LicenseAgreementStep), typeof(SelectWebSiteControl), typeof(SelectDatabaseControl) }, PageOrder());
                settings.InstallSettings_SelectCustomDatabase = false;
                Assert.Equal(new[] { typeof(IntroStep), typeof(LicenseAgreementStep), typeof(SelectWebSiteControl) }, PageOrder());
            } finally {
                // The settings are a shared singleton, so both flags are set back to true for the
                // tests that follow.
                settings.InstallSettings_PromptForLicenseFile = settings.InstallSettings_SelectCustomDatabase = true;
            }
        }

        [Fact]
        public void SummaryListsEveryPagesChoice() {
            string licenseFile = WriteLicenseFile();
            global::Installation.Installation form = OpenAtSummary(licenseFile);
            try {
                // After five Next clicks the heading reads Ready to install, and Next has become
                // Finish.
                Assert.Equal("Ready to install", Find<Label>(form, "HeadingLabel").Text);
                Assert.Equal("Finish", Find<Button>(form, "NextButton").Text);
                ListBox list = Find<ListBox>(form, "ProgressListBox");
                string[] lines = new string[list.Items.Count];
                list.Items.CopyTo(lines, 0);
                // One group of lines for each page's choice, each group followed by an empty line;
                // the SQL server shows localhost, which no page set.
                Assert.Equal(new[] { "Selected web server: Test site", "Installation folder: " + Site, "", "License file: " + licenseFile, "", "SQL server: localhost", "Database: ImageBank", "" }, lines);
            } finally {
                Close(form);
            }
        }

        [Fact]
        public void PhasesCopyFilesMakeFoldersAndVirtualFolderAndMergeWebConfigInOrder() {
            // An empty licence path, so no licence phase runs.
            global::Installation.Installation form = OpenAtSummary("");
            List<string> lines = null;
            WithFilesBesideProgram(delegate { lines = RunPhases(form, false); });
            Close(form);
            // Four phases, each reporting Began then Done, in this order.
            Assert.Equal(new[] {
                "Copy files: Began", "Copy files: Done",
                "Create virtual directories: Began", "Create virtual directories: Done",
                "Configure ImageStoreNET: Began", "Configure ImageStoreNET: Done",
                "Creating folders: Began", "Creating folders: Done" }, lines);
            Assert.True(File.Exists(Path.Combine(Site, "ImageStoreNET/ImageStoreNET.txt")));
            Assert.True(Directory.Exists(Path.Combine(Site, "ImageStoreNET/Temp")));
            // The files folder is made beside the site folder (ImageStoreNETFiles under Root) and
            // registered as a virtual folder on the site.
            Assert.True(Directory.Exists(Path.Combine(Root, "ImageStoreNETFiles/Originals")));
            Assert.True(new IIsWebService("test").WebServers[0].WebFolderExists("ImageStoreNETFiles"));
            // Each created folder must give its owner read, write and execute and deny others
            // write: masking with owner rwx plus other-write must leave exactly owner rwx.
            foreach (string folder in new[] { Path.Combine(Site, "ImageStoreNET/Temp"), Path.Combine(Root, "ImageStoreNETFiles"), Path.Combine(Root, "ImageStoreNETFiles/Originals") })
                Assert.Equal(FileAccessPermissions.UserReadWriteExecute, new UnixDirectoryInfo(folder).FileAccessPermissions & (FileAccessPermissions.UserReadWriteExecute | FileAccessPermissions.OtherWrite));
            string webConfig = File.ReadAllText(Path.Combine(Site, "web.config"));
            Assert.Contains("<compilation debug=\"false\" />", webConfig);
            // The merge keeps the existing compilation setting and adds a FilePath that points to
            // ../ImageStoreNETFiles from the site.
            Assert.Contains("<add key=\"ImageStoreNET.FilePath\" value=\"" + Site + "/../ImageStoreNETFiles\" />", webConfig);
        }

        [Fact]
        public void LicenseFileIsRefusedLastAndNotMerged() {
            global::Installation.Installation form = OpenAtSummary(WriteLicenseFile());
            List<string> lines = null;
            WithFilesBesideProgram(delegate { lines = RunPhases(form, false); });
            Close(form);
            // With a licence file the run makes ten lines: the four phases above, then the licence
            // merge, which begins at index 8 and ends in a warning instead of Done.
            Assert.Equal(10, lines.Count);
            Assert.Equal("Merging license file: Began", lines[8]);
            Assert.StartsWith("Merging license file: Warning Error(6): The signature of the license for ImageStoreNET is not valid.", lines[9]);
            // The refused licence is not written into the site.
            Assert.False(File.Exists(Path.Combine(Site, "beldaviaLicense.config")));
        }

        [Fact]
        public void FinishReportsTheRunStoppedByTheRefusedLicenseAsAborted() {
            global::Installation.Installation form = OpenAtSummary(WriteLicenseFile());
            List<string> captions = new List<string>();
            // A WinForms timer ticks on the UI thread while DoEvents pumps messages, so it can
            // answer the modal dialogs the run opens; captions records them in order.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate {
                foreach (Form open in Application.OpenForms) {
                    if (open.Modal) {
                        captions.Add(open.Text);
                        // Setting DialogResult on a modal form closes it and returns control to
                        // the code that showed it.
                        open.DialogResult = DialogResult.OK;
                        return;
                    }
                }
            };
            timer.Start();
            WithFilesBesideProgram(delegate {
                // Clicking Finish starts the run in the background; the loop pumps messages up to
                // 1000 times 20 ms, about 20 seconds, until Next reads Close.
                Next(form);
                for (int i = 0; i < 1000 && Find<Button>(form, "NextButton").Text != "Close"; i++) {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            });
            timer.Dispose();
            Close(form);
            // The first dialog reports the licence merge, the second reports that the installation
            // was aborted.
            Assert.Equal(new[] { "Merging license file", "Installation aborted!" }, captions);
        }

        [Fact]
        public void CancelAsksBeforeQuittingAndACancelledWorkerRunsNoFurtherPhase() {
            global::Installation.Installation form = OpenAtSummary("");
            List<string> lines = null;
            // Only the copy phase ran, so the configure phase never wrote appSettings into
            // web.config.
            WithFilesBesideProgram(delegate { lines = RunPhases(form, true); });
            Assert.Equal(new[] { "Copy files: Began", "Copy files: Done" }, lines);
            Assert.DoesNotContain("appSettings", File.ReadAllText(Path.Combine(Site, "web.config")));

            // The timer answers the quit question: No keeps the form open, Yes lets the form
            // dispose.
            AnswerMessageBox(DialogResult.No);
            Find<Button>(form, "bu_cancel").PerformClick();
            Assert.False(form.IsDisposed);
            AnswerMessageBox(DialogResult.Yes);
            Find<Button>(form, "bu_cancel").PerformClick();
            Assert.True(form.IsDisposed);
        }

        /// <summary>Answers the next message box shown on this thread.</summary>
        static void AnswerMessageBox(DialogResult answer) {
            // Polls every 100 ms for a modal form, answers the first one found and disposes
            // itself, so it answers one box only. It is started before the click because the
            // message box blocks until it is answered.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate {
                foreach (Form open in Application.OpenForms) {
                    if (open.Modal) {
                        timer.Dispose();
                        open.DialogResult = answer;
                        return;
                    }
                }
            };
            timer.Start();
        }

        [Fact]
        public void PagesRefuseMissingSiteFolderLicenseFileAndDatabase() {
            // The site page sits in a shown host form before Activated, which fills its site list.
            Form host = new Form();
            SelectWebSiteControl page = new SelectWebSiteControl();
            host.Controls.Add(page);
            host.Show();
            try {
                page.Activated();
                // With no site chosen it is refused with "You must select a web site."; with a
                // site whose folder is missing, the message names the path resolved under Root.
                Assert.Equal("You must select a web site.", Assert.Throws<ErrorMessageException>(() => page.NextStepRequested()).Message);
                ComboBox sites = Find<ComboBox>(page, "EPiServerURLComboBox");
                sites.SelectedIndex = sites.FindStringExact("Missing site");
                Assert.Equal("The virtual path " + Path.Combine(Root, "missing") + " does not exists.", Assert.Throws<ErrorMessageException>(() => page.NextStepRequested()).Message);
            } finally {
                host.Dispose();
            }

            SelectLicenseControl license = new SelectLicenseControl();
            Find<TextBox>(license, "tb_licenseFile").Text = Path.Combine(Root, "none.xml");
            // A licence path that does not exist is refused, and so is a database page used just
            // as constructed.
            Assert.Throws<ErrorMessageException>(() => license.ValidateInput());
            Assert.Throws<ErrorMessageException>(() => new SelectDatabaseControl().NextStepRequested());
        }

        [Fact]
        public void CreateNewSitePageMakesTheFolderAndTheSite() {
            CreateNewWebSiteControl page = new CreateNewWebSiteControl();
            string folder = Path.Combine(Root, "new/site");
            Find<TextBox>(page, "tb_description").Text = "New site";
            Find<TextBox>(page, "tb_path").Text = folder;
            // A true result means the page accepted the input. It makes the folder, including the
            // missing "new" parent, and a site rooted there that is registered under the
            // description.
            Assert.True(page.NextStepRequested());
            Assert.True(Directory.Exists(folder));
            Assert.Equal(folder, page.CreatedServer.RootVirtualDir.PhysicalPath);
            Assert.Contains(new IIsWebService("test").WebServers, s => s.ServerComment == "New site");
        }
    }
}
