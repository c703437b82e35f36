// Stand-in for SimpleFileBrowser's FileBrowser: a load dialog that stays open until the host gives
// its answer (StandIn/Host.FileDialog.cs), then calls back with the picked paths or the cancel.
using System.Collections.Generic;
using StandIn;

namespace SimpleFileBrowser
{
    public class FileBrowser
    {
        public delegate void OnSuccess(string[] paths);

        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;

            public Filter(string name, string extension)
            {
                this.name = name;
                extensions = new HashSet<string> { extension };
            }
        }

        internal static Filter[] filters = new Filter[0];
        internal static bool showAllFilesFilter = true;
        internal static string defaultFilter;

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            FileBrowser.showAllFilesFilter = showAllFilesFilter;
            FileBrowser.filters = filters ?? new Filter[0];
        }

        public static void SetDefaultFilter(string defaultFilter) => FileBrowser.defaultFilter = defaultFilter;

        /// <summary>False when a dialog is already open.</summary>
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel) => FileDialogs.Open(paths => onSuccess?.Invoke(paths), () => onCancel?.Invoke());
    }
}
