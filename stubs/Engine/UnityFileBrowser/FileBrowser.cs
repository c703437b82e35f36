// Stand-in for UnityFileBrowser's native open-file dialog: it blocks and returns the paths the host
// gave as its next answer (StandIn/Host.FileDialog.cs), or none when the host gave none or a cancel.
using StandIn;

namespace UnityFileBrowser
{
    public static class FileBrowser
    {
        public static string[] OpenFileBrowser(string title, string directory, string[] extensions) => FileDialogs.TakeAnswer() ?? new string[0];
    }
}
