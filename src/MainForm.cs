/*
 * Keeps a source and a destination folder path in the current user's registry, under a key named
 * after the running executable. It copies newer files from the source to the destination and then
 * launches SlimOffice.exe from the destination. The constructor loads the stored paths and asks
 * for any missing one with a folder dialog. It then copies the listed subtrees and the top-level
 * files whose source write time is later. The two path fields are shared state: the browse and
 * save buttons update them and write them back, and the start button reloads them before checking,
 * copying and launching.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using SlimOfficeLoader.Properties;

namespace SlimOfficeLoader
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Source folder; null until read from the registry or chosen in a dialog, and only a
        /// non-empty value is ever written back.
        /// </summary>
        private string remoteFolderPath;
        private string localFolderPath;
        private string[] subfoldersToCopy = { "Tool", "SlimEET", "SlimVREP" };

        /// <summary>
        /// Order matters: the controls must exist before LoadFolderPaths fills the text boxes, and
        /// the paths must be loaded before CheckFolders decides whether to prompt, so the copy runs
        /// during construction, before the form is shown.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            LoadFolderPaths();
            CheckFolders();
        }

        private void LoadFolderPaths()
        {
            // The key follows the executable's file name, so a copy renamed to Loader2.exe keeps
            // its paths under SOFTWARE\SlimOfficeLoader\Loader2, apart from other copies.
            string appName = Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string registryKeyPath = @"SOFTWARE\SlimOfficeLoader\" + appName;

            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKeyPath))
                {
                    // OpenSubKey returns null when the key has never been created; the fields then
                    // keep whatever values they already held.
                    if (key != null)
                    {
                        // A missing value, or one that is not a string, becomes null through the
                        // as cast, which CheckFolders treats as unset.
                        remoteFolderPath = key.GetValue("RemoteFolderPath") as string;
                        localFolderPath = key.GetValue("LocalFolderPath") as string;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error accessing registry: " + ex.Message);
            }

            // Nastavení hodnot do TextBoxů
            remotePathTextBox.Text = remoteFolderPath;
            // The text boxes are set from the fields even when the registry read failed.
            localPathTextBox.Text = localFolderPath;
        }

        private void SaveFolderPaths()
        {
            string appName = Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string registryKeyPath = @"SOFTWARE\SlimOfficeLoader\" + appName;

            try
            {
                // CreateSubKey opens the key or creates it, so the first save also works.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKeyPath))
                {
                    if (key != null)
                    {
                        // Empty paths are skipped rather than written, so clearing a text box and
                        // saving leaves the earlier stored value in place.
                        if (!string.IsNullOrEmpty(remoteFolderPath))
                        {
                            key.SetValue("RemoteFolderPath", remoteFolderPath);
                        }

                        if (!string.IsNullOrEmpty(localFolderPath))
                        {
                            key.SetValue("LocalFolderPath", localFolderPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error accessing registry: " + ex.Message);
            }
        }

        private void CheckFolders()
        {
            // Kontrola a nastavení cesty k zdrojové složce
            if (string.IsNullOrEmpty(remoteFolderPath))
            {
                // The dialog appears only when the path is empty; cancelling returns at once, so
                // the destination prompt and the copy are both skipped.
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Vyberte vzdálenou složku";
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        remoteFolderPath = folderBrowserDialog.SelectedPath;
                        SaveFolderPaths();
                    }
                    else
                    {
                        MessageBox.Show("Nebyla vybrána žádná vzdálená složka.");
                        return;
                    }
                }
            }

            // Kontrola a nastavení cesty k cílové složce
            if (string.IsNullOrEmpty(localFolderPath))
            {
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Vyberte cílovou složku";
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        localFolderPath = folderBrowserDialog.SelectedPath;
                        // Each chosen path is saved as soon as it is picked, so a later cancel
                        // does not lose it.
                        SaveFolderPaths();
                    }
                    else
                    {
                        MessageBox.Show("Nebyla vybrána žádná cílová složka.");
                        return;
                    }
                }
            }

            // Kopírování souborů z podsložek a všech souborů v zdrojové složce, pokud jsou novější
            try
            {
                // Exceptions from copying stop only here, so one locked or unreadable file ends
                // the rest of the copy but the form still opens.
                CopyFilesAndSubfoldersIfNewer();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Chyba při kopírování souborů: " + ex.Message);
            }
        }

        private void CopyFilesAndSubfoldersIfNewer()
        {
            string[] subfoldersToCopy = { "Tools", "SlimEET", "SlimVREP" };

            if (!Directory.Exists(remoteFolderPath))
            {
                // A missing source is reported by message and returns without an exception, so
                // nothing is copied and the catch in CheckFolders is not reached.
                MessageBox.Show("Vzdálená složka neexistuje.");
                return;
            }

            if (!Directory.Exists(localFolderPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(localFolderPath);
            }

            foreach (string subfolder in subfoldersToCopy)
            {
                // With source \\srv\share and destination C:\Slim, SlimEET maps to
                // \\srv\share\SlimEET and C:\Slim\SlimEET; a missing subfolder is reported and the
                // loop goes on with the next name.
                string sourceSubfolderPath = Path.Combine(remoteFolderPath, subfolder);
                string destinationSubfolderPath = Path.Combine(localFolderPath, subfolder);

                if (Directory.Exists(sourceSubfolderPath))
                {
                    CopyAllFilesIfNewer(sourceSubfolderPath, destinationSubfolderPath);
                }
                else
                {
                    MessageBox.Show($"Podsložka {subfolder} neexistuje ve vzdálené složce.");
                }
            }

            // Kopírování všech souborů v zdrojové složce, pokud jsou novější
            string[] files = Directory.GetFiles(remoteFolderPath);

            // Only files directly in the source root are copied here; subdirectories not in the
            // list are not mirrored.
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string destinationFilePath = Path.Combine(localFolderPath, fileName);

                if (!File.Exists(destinationFilePath) || File.GetLastWriteTime(file) > File.GetLastWriteTime(destinationFilePath))
                {
                    // A file is copied when the destination lacks it or the source was written
                    // later; equal or older source times leave the destination as it is, and true
                    // allows overwriting.
                    File.Copy(file, destinationFilePath, true);
                }
            }
        }

        /// <summary>
        /// Recursive copy of one tree; an exception from any file stops the rest of the copy and
        /// CheckFolders shows it in a message.
        /// </summary>
        private void CopyAllFilesIfNewer(string sourcePath, string destinationPath)
        {
            // The folder is created first so File.Copy and the recursive calls have a place to
            // write.
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            string[] files = Directory.GetFiles(sourcePath);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string destinationFilePath = Path.Combine(destinationPath, fileName);

                // Kopírovat pouze pokud je soubor novější
                if (!File.Exists(destinationFilePath) || File.GetLastWriteTime(file) > File.GetLastWriteTime(destinationFilePath))
                {
                    File.Copy(file, destinationFilePath, true);
                }
            }

            // Rekurzivní volání pro podsložky
            string[] subdirs = Directory.GetDirectories(sourcePath);
            foreach (string subdir in subdirs)
            {
                string subdirName = Path.GetFileName(subdir);
                string destinationSubdirPath = Path.Combine(destinationPath, subdirName);
                // Recursion depth follows the depth of the source tree, and each call creates its
                // own destination subfolder.
                CopyAllFilesIfNewer(subdir, destinationSubdirPath);
            }
        }


        /// <summary>
        /// Public because Program calls it from the Load event when Shift is not held.
        /// </summary>
        public void StartSlimOffice()
        {
            if (string.IsNullOrEmpty(localFolderPath))
            {
                MessageBox.Show("Cesta k místní složce není nastavena.");
                return;
            }

            string slimOfficePath = Path.Combine(localFolderPath, "SlimOffice.exe");

            if (File.Exists(slimOfficePath))
            {
                // Environment.Exit ends the loader as soon as Process.Start returns, without
                // waiting for SlimOffice.exe; it is skipped if the start throws.
                try
                {
                    // Spuštění aplikace SlimOffice.exe
                    Process.Start(slimOfficePath);

                    // Ukončení aplikace SlimOfficeLoader
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Chyba při spouštění SlimOffice.exe: " + ex.Message);
                }
            }
            else
            {
                // When the file is missing the loader stays open so the paths can be corrected.
                MessageBox.Show("SlimOffice.exe nebyl nalezen.");
            }
        }

        /// <summary>
        /// The fields are reread from the registry first, so text typed but not saved is replaced
        /// by the stored values when the key exists.
        /// </summary>
        private void BTNSlimOffice_Click(object sender, EventArgs e)
        {
            // Načtení a zkontrolování cest před spuštěním
            LoadFolderPaths();
            CheckFolders();
            // CheckFolders may return early after a cancelled dialog; StartSlimOffice still runs
            // and reports a missing path or file.
            StartSlimOffice();
        }

        private void remoteBrowseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Vyberte vzdálenou složku";
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen path is saved at once, with no need for the save button.
                    remotePathTextBox.Text = folderBrowserDialog.SelectedPath;
                    remoteFolderPath = folderBrowserDialog.SelectedPath;
                    SaveFolderPaths();
                }
            }
        }

        private void localBrowseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Vyberte cílovou složku";
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    localPathTextBox.Text = folderBrowserDialog.SelectedPath;
                    localFolderPath = folderBrowserDialog.SelectedPath;
                    SaveFolderPaths();
                }
            }
        }

        private void BTNSavePath_Click(object sender, EventArgs e)
        {
            // Text is taken as typed without checking that the folder exists; SaveFolderPaths does
            // not write empty boxes.
            remoteFolderPath = remotePathTextBox.Text;
            localFolderPath = localPathTextBox.Text;
            SaveFolderPaths();
        }
    }
}
