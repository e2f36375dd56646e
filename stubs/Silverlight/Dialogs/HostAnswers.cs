// Not a Silverlight type: the user's answers to the file dialogs, as the host (examples/Host, the
// tests) plays the user. OpenFileDialog and SaveFileDialog read them when ShowDialog is called.
using System.Collections.Generic;

namespace System.Windows
{
    public static class HostAnswers
    {
        /// <summary>The paths of the files the user picks in an OpenFileDialog; null = the user cancels.</summary>
        public static IList<string> OpenFiles;

        /// <summary>The path where the user saves in a SaveFileDialog; null = the user cancels.</summary>
        public static string SaveFile;
    }
}
