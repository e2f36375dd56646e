// Stand-in for Silverlight's System.Windows.Controls.OpenFileDialog and SaveFileDialog. The browser
// shows no dialog here: the host answers for the user (System.Windows.HostAnswers).
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Controls
{
    public sealed class OpenFileDialog
    {
        List<FileInfo> files = new List<FileInfo>();
        string filter = string.Empty;

        /// <summary>Pairs of a description and its pattern, each after a '|'; empty shows all files.</summary>
        public string Filter
        {
            get { return filter; }
            set
            {
                if (!string.IsNullOrEmpty(value) && value.Split('|').Length % 2 != 0)
                    throw new ArgumentException("The filter string is not valid: each description needs a '|' and a pattern.", "value");
                filter = value ?? string.Empty;
            }
        }
        public int FilterIndex { get; set; }
        public bool Multiselect { get; set; }

        /// <summary>True when the user picked files (HostAnswers.OpenFiles), false when the user cancelled.</summary>
        public bool? ShowDialog()
        {
            files = new List<FileInfo>();
            IList<string> picked = HostAnswers.OpenFiles;
            if (picked == null || picked.Count == 0)
                return false;
            foreach (string path in picked)
            {
                files.Add(new FileInfo(path));
                if (!Multiselect)
                    break;
            }
            return true;
        }

        public IEnumerable<FileInfo> Files
        {
            get { return files; }
        }
    }

    public sealed class SaveFileDialog
    {
        string chosen;

        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public string DefaultExt { get; set; }

        /// <summary>True when the user chose where to save (HostAnswers.SaveFile), false when the user cancelled.</summary>
        public bool? ShowDialog()
        {
            chosen = HostAnswers.SaveFile;
            if (string.IsNullOrEmpty(chosen))
            {
                chosen = null;
                return false;
            }
            if (!string.IsNullOrEmpty(DefaultExt) && !Path.HasExtension(chosen))
                chosen = chosen + "." + DefaultExt.TrimStart('.');
            return true;
        }

        /// <summary>The chosen file's name without its folder.</summary>
        public string SafeFileName
        {
            get { return chosen == null ? string.Empty : Path.GetFileName(chosen); }
        }

        /// <summary>Creates (or empties) the chosen file and opens it for writing.</summary>
        public Stream OpenFile()
        {
            if (chosen == null)
                throw new InvalidOperationException("No file was chosen.");
            return new FileStream(chosen, FileMode.Create, FileAccess.ReadWrite);
        }
    }
}
