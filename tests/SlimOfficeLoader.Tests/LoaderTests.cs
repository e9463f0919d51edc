/*
 * Runs the loader in two ways: as a child process under mono with its own HOME, whose Mono
 * registry holds the stored paths, and in this process through MainForm, whose key is read and
 * reset here. Modal windows opened during an action are answered by a timer on the UI thread,
 * which also records the text each window showed. Temporary folders stand in for the remote and
 * local trees and are deleted after each test. Tests that use MainForm change the real
 * current-user key, so Dispose must run to put its values back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace SlimOfficeLoader.Tests
{
    /// <summary>
    /// Each test runs the loader as the program joins it and answers its windows as a user would.
    /// The stored paths of the test host's own key are put back as they were after each test.
    /// </summary>
    public class LoaderTests : IDisposable
    {
        /// <summary>
        /// The key MainForm reads and writes when it runs inside this process, as the assertions on
        /// Stored show.
        /// </summary>
        const string KeyPath = @"SOFTWARE\SlimOfficeLoader\SlimOfficeLoader";
        /// <summary>
        /// Holds SlimOffice.exe and SlimOfficeLoader.exe, which the tests copy from or start.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit builds a new instance for each test, so these two fields capture the values as
        /// they were just before that test ran; null means the value was absent.
        /// </summary>
        readonly object storedRemote = Stored("RemoteFolderPath");
        readonly object storedLocal = Stored("LocalFolderPath");
        /// <summary>
        /// Every folder made by NewFolder, so Dispose can delete it recursively.
        /// </summary>
        readonly List<string> folders = new List<string>();

        public void Dispose()
        {
            // A null passed to Store deletes the value, so a value that was absent before the test
            // is removed again.
            Store(storedRemote as string, storedLocal as string);
            foreach (string folder in folders)
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NormalStartCopiesTheTreesAndStartsSlimOffice()
        {
            // The local path is a subfolder that does not exist yet, so the loader must create it
            // when it copies.
            string home = NewFolder(), remote = MakeRemote(), local = Path.Combine(NewFolder(), "local");
            File.Copy(Path.Combine(Bin, "SlimOffice.exe"), Path.Combine(remote, "SlimOffice.exe"));
            StoreInHome(home, "SlimOfficeLoader", remote, local);

            // Exit code 0 means the loader finished within RunLoader's 30 second limit; -1 means
            // it was killed.
            Assert.Equal(0, RunLoader("SlimOfficeLoader.exe", home));

            foreach (string file in new[] { @"Tools/sub/t.txt", "SlimEET/e.txt", "SlimVREP/v.txt", "office.cfg" })
            {
                Assert.True(File.Exists(Path.Combine(local, file)), file);
            }
            // SlimOffice.exe writes its marker beside itself, so finding the marker in local shows
            // that the copy in local was started, not the one in remote; it may start after the
            // loader exits, hence the wait.
            Assert.True(WaitFor(Path.Combine(local, "SlimOffice.started")));
        }

        [Fact]
        public void RenamedLoaderKeepsItsOwnPaths()
        {
            string home = NewFolder(), remote = MakeRemote(), local = NewFolder(), otherLocal = NewFolder();
            File.Copy(Path.Combine(Bin, "SlimOffice.exe"), Path.Combine(remote, "SlimOffice.exe"));
            // The loader is copied under another name in Bin, overwriting any copy left from an
            // earlier run.
            File.Copy(Path.Combine(Bin, "SlimOfficeLoader.exe"), Path.Combine(Bin, "Loader2.exe"), true);
            StoreInHome(home, "SlimOfficeLoader", remote, otherLocal);
            StoreInHome(home, "Loader2", remote, local);

            Assert.Equal(0, RunLoader("Loader2.exe", home));

            Assert.True(WaitFor(Path.Combine(local, "SlimOffice.started")));
            // otherLocal is stored only under the SlimOfficeLoader key, so staying empty shows
            // that Loader2 never read that key.
            Assert.Empty(Directory.GetFileSystemEntries(otherLocal));
        }

        [Fact]
        public void FirstStartAsksForTheFoldersAndACancelCopiesNothing()
        {
            string remote = MakeRemote();
            // Removing both values makes MainForm's constructor behave as on a first start.
            Store(null, null);

            // The constructor runs the prompts itself, so constructing and disposing the form is
            // enough; here the folder dialog is cancelled and the message is confirmed.
            var said = Answering(() => new MainForm().Dispose(), Cancel, Ok);

            Assert.Equal(new[] { "Vyberte vzdálenou složku", "Nebyla vybrána žádná vzdálená složka." }, said);
            Assert.Null(Stored("RemoteFolderPath"));

            said = Answering(() => new MainForm().Dispose(), Pick(remote), Cancel, Ok);

            Assert.Equal(new[] { "Vyberte vzdálenou složku", "Vyberte cílovou složku", "Nebyla vybrána žádná cílová složka." }, said);
            // The remote path is stored as soon as it is chosen, before the local folder dialog is
            // answered.
            Assert.Equal(remote, Stored("RemoteFolderPath"));
            Assert.Null(Stored("LocalFolderPath"));
        }

        [Fact]
        public void SettingsWindowShowsTheStoredPaths()
        {
            string remote = MakeRemote(), local = NewFolder();
            Store(remote, local);

            using (MainForm form = new MainForm())
            {
                // Controls[name] searches only the form's direct children, so these controls must
                // sit directly on the form.
                Assert.Equal(remote, form.Controls["remotePathTextBox"].Text);
                Assert.Equal(local, form.Controls["localPathTextBox"].Text);
            }
        }

        [Fact]
        public void BrowseButtonsShowAndSaveTheChosenFolder()
        {
            string newRemote = NewFolder(), newLocal = NewFolder();
            Store(MakeRemote(), NewFolder());

            using (MainForm form = new MainForm())
            {
                // PerformClick does nothing unless the button can be selected, which needs a
                // visible form.
                form.Show();
                Answering(() => Click(form, "remoteBrowseButton"), Pick(newRemote));
                Answering(() => Click(form, "localBrowseButton"), Pick(newLocal));

                Assert.Equal(newRemote, form.Controls["remotePathTextBox"].Text);
                Assert.Equal(newLocal, form.Controls["localPathTextBox"].Text);
            }
            // Checked after the form is disposed, so the values were saved when the folders were
            // picked.
            Assert.Equal(newRemote, Stored("RemoteFolderPath"));
            Assert.Equal(newLocal, Stored("LocalFolderPath"));
        }

        [Fact]
        public void SaveButtonStoresTheBoxesAndKeepsAValueForAnEmptyBox()
        {
            string newRemote = NewFolder(), newLocal = NewFolder();
            Store(MakeRemote(), NewFolder());

            using (MainForm form = new MainForm())
            {
                form.Show();
                form.Controls["remotePathTextBox"].Text = newRemote;
                form.Controls["localPathTextBox"].Text = newLocal;
                Click(form, "BTNSavePath");
                // An empty box must not overwrite the value saved by the first click.
                form.Controls["remotePathTextBox"].Text = "";
                Click(form, "BTNSavePath");
            }
            Assert.Equal(newRemote, Stored("RemoteFolderPath"));
            Assert.Equal(newLocal, Stored("LocalFolderPath"));
        }

        [Fact]
        public void StartButtonReloadsThePathsAndCopiesBeforeStarting()
        {
            string local = NewFolder(), newRemote = MakeRemote();
            Store(MakeRemote(), local);

            using (MainForm form = new MainForm())
            {
                form.Show();
                // The registry is changed after the constructor read it, so the copied new.cfg
                // proves the button reads the paths again.
                Store(newRemote, local);
                File.WriteAllText(Path.Combine(newRemote, "new.cfg"), "new");

                var said = Answering(() => Click(form, "BTNSlimOffice"), Ok);

                // newRemote holds no SlimOffice.exe, so the start fails after the copy, and the
                // form stays open.
                Assert.Equal(new[] { "SlimOffice.exe nebyl nalezen." }, said);
                Assert.True(File.Exists(Path.Combine(local, "new.cfg")));
                Assert.False(form.IsDisposed);
            }
        }

        [Fact]
        public void CopyTakesOnlyMissingOrNewerFiles()
        {
            string remote = MakeRemote(), local = NewFolder();
            Directory.CreateDirectory(Path.Combine(local, "Tools"));
            File.WriteAllText(Path.Combine(local, "office.cfg"), "old local");
            // The local office.cfg is a day older than the remote one, so it must be replaced.
            File.SetLastWriteTime(Path.Combine(local, "office.cfg"), DateTime.Now.AddDays(-1));
            File.WriteAllText(Path.Combine(local, "Tools", "t0.txt"), "newer local");
            File.WriteAllText(Path.Combine(remote, "Tools", "t0.txt"), "remote");
            // Here the local t0.txt is the newer one, so the copy must leave it as it is.
            File.SetLastWriteTime(Path.Combine(remote, "Tools", "t0.txt"), DateTime.Now.AddDays(-1));
            Store(remote, local);

            new MainForm().Dispose();

            Assert.Equal("remote", File.ReadAllText(Path.Combine(local, "office.cfg")));
            Assert.Equal("newer local", File.ReadAllText(Path.Combine(local, "Tools", "t0.txt")));

            string emptyLocal = NewFolder();
            // A remote folder that does not exist gives a message and leaves the local folder
            // empty.
            Store(Path.Combine(remote, "missing"), emptyLocal);

            var said = Answering(() => new MainForm().Dispose(), Ok);

            Assert.Equal(new[] { "Vzdálená složka neexistuje." }, said);
            Assert.Empty(Directory.GetFileSystemEntries(emptyLocal));

            string locked = Path.Combine(local, "Tools", "sub", "t.txt");
            // Making the local file older forces the loader to copy over it, which the exclusive
            // lock then makes fail.
            File.SetLastWriteTime(locked, DateTime.Now.AddDays(-1));
            Store(remote, local);
            using (new FileStream(locked, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                said = Answering(() => new MainForm().Dispose(), Ok);
            }

            // A copy failure yields exactly one message with this prefix, not one message per
            // file.
            Assert.StartsWith("Chyba při kopírování souborů: ", Assert.Single(said));
        }

        string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets a folder no
            // other test uses.
            string folder = Path.Combine(Path.GetTempPath(), "slimofficeloader-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            folders.Add(folder);
            return folder;
        }

        /// <summary>A remote folder with the three trees and one file of its own.</summary>
        string MakeRemote()
        {
            string remote = NewFolder();
            foreach (string file in new[] { @"Tools/sub/t.txt", "SlimEET/e.txt", "SlimVREP/v.txt", "office.cfg" })
            {
                // For office.cfg the directory is remote itself, which CreateDirectory leaves
                // untouched because it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(remote, file)));
                // The content "remote" lets the copy test tell copied files from local ones.
                File.WriteAllText(Path.Combine(remote, file), "remote");
            }
            return remote;
        }

        static object Stored(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                // Yields null both when the key is missing and when the value is missing.
                return key?.GetValue(name);
            }
        }

        /// <summary>Sets both values; null removes one.</summary>
        static void Store(string remote, string local)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                foreach (var value in new[] { Tuple.Create("RemoteFolderPath", remote), Tuple.Create("LocalFolderPath", local) })
                {
                    // With false, DeleteValue does not throw when the value is already absent.
                    if (value.Item2 == null) key.DeleteValue(value.Item1, false);
                    else key.SetValue(value.Item1, value.Item2);
                }
            }
        }

        /// <summary>Stores the paths in the Mono registry of another HOME, where a child process reads them.</summary>
        static void StoreInHome(string home, string exeName, string remote, string local)
        {
            // The last folder is the executable name, lowercased, so each renamed loader gets its
            // own key, as the Loader2 test needs.
            string keyFolder = Path.Combine(home, ".mono/registry/CurrentUser/software/slimofficeloader", exeName.ToLowerInvariant());
            Directory.CreateDirectory(keyFolder);
            new XElement("values",
                new XElement("value", new XAttribute("name", "RemoteFolderPath"), new XAttribute("type", "string"), remote),
                new XElement("value", new XAttribute("name", "LocalFolderPath"), new XAttribute("type", "string"), local))
                .Save(Path.Combine(keyFolder, "values.xml"));
        }

        /// <summary>Starts the loader as a user does, with mono and its own HOME, and returns its exit code.</summary>
        static int RunLoader(string exe, string home)
        {
            // The path is quoted in case it contains spaces; UseShellExecute must be false for the
            // HOME variable below to reach the child.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = home;
            using (Process loader = Process.Start(start))
            {
                // A loader still running after 30 seconds, for example one waiting on a window, is
                // killed so the test fails instead of hanging.
                if (!loader.WaitForExit(30000))
                {
                    loader.Kill();
                    return -1;
                }
                return loader.ExitCode;
            }
        }

        static bool WaitFor(string file)
        {
            // Polls at most 100 times, 100 ms apart, so it gives up after about ten seconds.
            for (int i = 0; i < 100 && !File.Exists(file); i++)
            {
                Thread.Sleep(100);
            }
            return File.Exists(file);
        }

        static void Click(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        /// <summary>
        /// Runs the action while a timer answers each modal window in turn, as a user would, and
        /// returns what each window said. A window beyond the given answers is closed.
        /// </summary>
        static List<string> Answering(Action action, params Action<Form>[] answers)
        {
            // The timer ticks on the UI thread, and a modal window runs its own message loop, so
            // ticks keep coming while action is blocked inside ShowDialog or a message box.
            var said = new List<string>();
            var answered = new HashSet<Form>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // A window still open after being answered is skipped, so it is neither
                    // recorded nor answered twice.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
                    if (dialog == null) return;
                    answered.Add(dialog);
                    // Mono's message box draws its text itself and keeps it in this field.
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Other windows, such as the folder dialog, show their text in their first
                    // label.
                    said.Add(text != null ? (string)text.GetValue(dialog) : dialog.Controls.OfType<Label>().First().Text);
                    // The first window gets answers[0], the second answers[1], and so on.
                    if (said.Count <= answers.Length) answers[said.Count - 1](dialog);
                    else dialog.Close();
                };
                timer.Start();
                // The action runs synchronously; the timer is disposed only after it returns.
                action();
            }
            return said;
        }

        /// <summary>
        /// Buttons are found by their text, and Single throws unless exactly one matches.
        /// </summary>
        static readonly Action<Form> Ok = Press("OK"), Cancel = Press("Cancel");

        static Action<Form> Press(string button)
        {
            return dialog => dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        /// <summary>Picks a folder in the folder dialog: My Computer, the drive, then each folder on the path.</summary>
        static Action<Form> Pick(string path)
        {
            return dialog =>
            {
                TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                // The first root node holds "My Computer", whose children are the drives.
                TreeNode computer = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "My Computer");
                computer.Expand();
                // Each drive is walked in turn and the first full match is selected; First throws
                // if no drive holds the path.
                tree.SelectedNode = computer.Nodes.Cast<TreeNode>().Select(drive => Walk(drive, path.Split('/'))).First(n => n != null);
                Ok(dialog);
            };
        }

        /// <summary>
        /// Returns the node at the end of the path, or null at the first missing folder.
        /// </summary>
        static TreeNode Walk(TreeNode node, IEnumerable<string> folders)
        {
            // Splitting "/tmp/x" on '/' gives "", "tmp" and "x"; the empty first part is skipped,
            // so the walk starts from the drive node.
            foreach (string folder in folders.Where(f => f != ""))
            {
                // Expanding a node fills in its children, so they can be searched.
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == folder);
                if (node == null) return null;
            }
            return node;
        }
    }
}
