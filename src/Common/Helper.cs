/*
 * Keeps two user settings, the last opened file path and a crash flag, behind one shared instance
 * reached through S. OpenFile shows a file dialog that starts in the last path's folder, then
 * records the chosen file before returning it.
 */
using Microsoft.Win32;
using Sharp.Ui.Properties;

namespace Sharp.Ui.Common
{
    internal class Helper
    {
        protected static Helper _singleton = new Helper();

        protected Helper()
        { }

        public static Helper S { get { return _singleton; } }

        public void SaveLastFullPath(string fullPath)
        {
            // Settings are written to disk only when the path changed, so reopening the same file
            // skips a save.
            if (Settings.Default.lastPath != fullPath)
            {
                Settings.Default.lastPath = fullPath;
                Settings.Default.Save();
            }
        }
        public string LoadLastFullPath()
        {
            return Settings.Default.lastPath;
        }
        public string OpenFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                // lastPath holds a full file path: the dialog starts in its folder.
                InitialDirectory = Settings.Default.lastPath.Length > 0 ? System.IO.Path.GetDirectoryName(Settings.Default.lastPath) : "",
                Filter = Resources.fileExtensionFilter
            };
           
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no choice, and OpenFile then returns null.
            if (openFileDialog.ShowDialog() == true)
            {
                SaveLastFullPath(openFileDialog.FileName);
                return openFileDialog.FileName;
            }
            return null;
        }

        public void SaveCrash()
        {
            Settings.Default.lastCrash = true;
            Settings.Default.Save();
        }
        public void ClearCrash()
        {
            Settings.Default.lastCrash = false;
            Settings.Default.Save();
        }
        public bool LastCrashed { get { return Settings.Default.lastCrash; } }
    }
}
