// Stand-in for the Acr.UserDialogs package (not served here): the dialogs the app calls (loading, toasts,
// alerts, confirm, action sheet), recorded instead of drawn. Instance works without Init. The confirm answer
// comes from a settable answerer, an action sheet picks its Cancel option; every dialog is announced through Shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        static readonly object Gate = new object();

        /// <summary>
        /// Usable without Init here, unlike the package, which needs Init on Android before
        /// Instance can be read.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new RecordingUserDialogs();

        /// <summary>Answers ConfirmAsync, given its message: true is OK, false is Cancel (the default).</summary>
        public static Func<string, bool> AnswerConfirm { get; set; } = message => false;

        /// <summary>The text of every toast shown, in order.</summary>
        public static List<string> Toasts { get; set; } = new List<string>();

        /// <summary>The message of every alert shown, in order.</summary>
        public static List<string> Alerts { get; set; } = new List<string>();

        /// <summary>True between ShowLoading and HideLoading.</summary>
        public static bool IsLoading { get; set; }

        /// <summary>Raised with one short line per toast, alert, confirm, action sheet and loading.</summary>
        public static event Action<string> Shown;

        internal static void Record(List<string> list, string text)
        {
            lock (Gate)
            {
                list?.Add(text);
            }
        }

        internal static void Announce(string line) => Shown?.Invoke(line);
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IDisposable ActionSheet(ActionSheetConfig config);
    }

    public enum ToastPosition
    {
        Top,
        Bottom
    }

    public class ToastConfig
    {
        public static ToastPosition DefaultPosition { get; set; } = ToastPosition.Bottom;
        public static System.Drawing.Color? DefaultBackgroundColor { get; set; }
        public static System.Drawing.Color? DefaultMessageTextColor { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string imagePath = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public bool UseBottomSheet { get; set; }
    }

    sealed class RecordingUserDialogs : IUserDialogs
    {
        public void ShowLoading(string title = null)
        {
            UserDialogs.IsLoading = true;
            UserDialogs.Announce("Loading: " + (string.IsNullOrEmpty(title) ? "..." : title));
        }

        public void HideLoading()
        {
            if (!UserDialogs.IsLoading)
            {
                return;
            }
            UserDialogs.IsLoading = false;
            UserDialogs.Announce("Loading done");
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            UserDialogs.Record(UserDialogs.Toasts, title);
            UserDialogs.Announce("Toast: " + title);
            return Nothing.Instance;
        }

        /// <summary>
        /// Completes at once without waiting for anyone to press OK, while the package's task
        /// completes only when the alert is dismissed.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            UserDialogs.Record(UserDialogs.Alerts, message);
            UserDialogs.Announce("Alert: " + (string.IsNullOrEmpty(title) ? message : title + ": " + message));
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            // Answers at once from AnswerConfirm and ignores the cancel token, while the package
            // waits for the user's tap and can be cancelled through the token.
            var answer = UserDialogs.AnswerConfirm?.Invoke(message) ?? false;
            var chosen = answer ? okText ?? "OK" : cancelText ?? "Cancel";
            UserDialogs.Announce("Confirm: " + message + " -> " + chosen);
            return Task.FromResult(answer);
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            // Always takes Cancel and runs its action at once, while the package shows the options
            // and waits for the user to pick one; with no Cancel set, no action runs.
            var chosen = config.Cancel;
            var texts = (config.Options ?? new List<ActionSheetOption>()).Select(o => o.Text).ToList();
            if (config.Cancel != null)
            {
                texts.Add(config.Cancel.Text);
            }
            UserDialogs.Announce("Action sheet: " + (string.IsNullOrEmpty(config.Title) ? "" : config.Title + " ")
                + "[" + string.Join(" | ", texts) + "] -> " + (chosen?.Text ?? "(none)"));
            chosen?.Action?.Invoke();
            return Nothing.Instance;
        }

        sealed class Nothing : IDisposable
        {
            public static readonly Nothing Instance = new Nothing();

            public void Dispose()
            {
            }
        }
    }
}
