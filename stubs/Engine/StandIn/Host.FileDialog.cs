// Stand-in for the user's answers to the file dialogs (host API, only for the example and the tests):
// picked paths, or none for cancel; an open dialog takes its answer in the next Update.
using System;
using System.Collections.Generic;

namespace StandIn
{
    public static partial class Host
    {
        /// <summary>Gives the next answer of a file dialog: the picked paths, or none for cancel.</summary>
        public static void NextFileDialog(params string[] paths) => FileDialogs.Answer(paths ?? new string[0]);

    }

    internal static class FileDialogs
    {
        private static readonly Queue<string[]> answers = new Queue<string[]>();
        private static (Action<string[]> success, Action cancel)? open;

        static FileDialogs()
        {
            Loop.Update += AnswerOpen;
            Loop.Reset += () =>
            {
                answers.Clear();
                open = null;
            };
        }

        internal static bool IsOpen => open != null;

        internal static void Answer(string[] paths) => answers.Enqueue(paths);

        /// <summary>The next answer, null when the host gave none; an empty answer is a cancel.</summary>
        internal static string[] TakeAnswer() => answers.Count > 0 ? answers.Dequeue() : null;

        internal static bool Open(Action<string[]> success, Action cancel)
        {
            if (open != null) return false;
            open = (success, cancel);
            return true;
        }

        private static void AnswerOpen()
        {
            if (open == null || answers.Count == 0) return;
            (Action<string[]> success, Action cancel) dialog = open.Value;
            open = null;
            string[] paths = answers.Dequeue();
            try
            {
                if (paths.Length > 0) dialog.success(paths);
                else dialog.cancel();
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
            }
        }
    }
}
