// The start: runs the app on this machine, prints each page, alert, toast and popup as it comes,
// and takes a user's touches from standard input, one per line, until the input ends.
using System;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using FormsPlatform;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IPatient.Host
{
    /// <summary>
    /// Drives the app from a console by turning each input line into one Screen action and printing
    /// what the app shows in response.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed once after start and again for any unknown verb, so a mistyped command shows the
        /// list.
        /// </summary>
        const string Help = @"Commands (one per line):
  screen                 print what the page on top shows (texts, and images by source)
  tap TEXT [N]           tap the (N-th) control that shows TEXT (an image: its file name)
  type FIELD = TEXT      type TEXT into the entry that shows FIELD (its placeholder or text)
  pick FIELD = ITEM      pick ITEM in the picker that shows FIELD (or is under the label FIELD), or a date (yyyy-MM-dd)
  pick ITEM              pick ITEM in the list a tap opened
  toggle [N]             flip the (N-th) switch or check box
  tab TITLE              bring a main tab to the front
  back                   close the popup on top, or go back a page
  answer yes|no          how the next alerts and confirms are answered (default: no)
  wait [MS]              let the app work (default 1000 ms)
  quit";

        /// <summary>
        /// The printers are hooked before Head.Start so that the first page, and any alert or popup
        /// raised while the app starts and registers its push token, already reach the console.
        /// </summary>
        public static int Main(string[] args)
        {
            Console.WriteLine("IPatient: backend " + (Environment.GetEnvironmentVariable("IPATIENT_BACKEND_URL") ?? Head.DefaultBackendUrl));
            HeadlessPlatform.PageAppeared += page => Console.WriteLine($"Page: {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"")}");
            HeadlessPlatform.AlertShown += Console.WriteLine;
            UserDialogs.Shown += Console.WriteLine;
            PopupNavigation.Instance.Pushed += (s, e) => Console.WriteLine($"Popup: {e.Page.GetType().Name}");
            PopupNavigation.Instance.Popped += (s, e) => Console.WriteLine($"Popup closed: {e.Page.GetType().Name}");

            Head.Start();
            // Every alert and confirm is answered no until an answer command changes it.
            Answer(false);
            Console.WriteLine(Help);
            string line;
            // Runs until standard input ends or a quit line arrives; blank lines and lines
            // starting with # are skipped without an echo, so a script can carry its own comments.
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception ex)
                {
                    // A failing command does not end the loop; the inner message is printed
                    // because Task.Wait, as in Screen.Back, wraps the real error in an
                    // AggregateException.
                    Console.WriteLine("! " + (ex.InnerException ?? ex).Message);
                }
                // Gives work started by the command time to run before the next line is read.
                Thread.Sleep(300);
            }
            return 0;
        }

        static void Run(string line)
        {
            // The first space splits the verb from the rest, and the rest splits once on " = "
            // with its spaces. So "type Name = Ali" gives pair ["Name", "Ali"], "a=b" stays one
            // piece, and any later " = " stays inside pair[1].
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var pair = rest.Split(new[] { " = " }, 2, StringSplitOptions.None);
            switch (verb)
            {
                case "screen":
                    Console.WriteLine($"[{Screen.Current.GetType().Name}]");
                    foreach (var element in Screen.Elements(Screen.Current))
                    {
                        // Images show their source: "tap" takes a file name.
                        var text = Screen.TextOf(element) ?? (element.GetType().GetProperty("Source")?.GetValue(element) is ImageSource image ? $"[image {image}]" : null);
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            Console.WriteLine("  " + text.Replace("\n", " "));
                        }
                    }
                    break;
                case "tap":
                    var words = rest.Split(' ');
                    // A trailing number counts as N only after at least one other word: "tap Next
                    // 2" taps the second Next, while "tap 2" looks for the text 2.
                    if (words.Length > 1 && int.TryParse(words.Last(), out var nth))
                    {
                        Screen.Tap(string.Join(" ", words.Take(words.Length - 1)), nth);
                    }
                    else
                    {
                        Screen.Tap(rest);
                    }
                    break;
                case "type":
                    Screen.Type(pair[0], pair.Length > 1 ? pair[1] : "");
                    break;
                // Without " = ", the rest names an item in the list a previous tap opened; with
                // it, the rest names a field and the item to pick there.
                case "pick" when pair.Length == 1:
                    Screen.Pick(rest);
                    break;
                case "pick":
                    Screen.Pick(pair[0], pair.Length > 1 ? pair[1] : "");
                    break;
                case "toggle":
                    // A count that is not a number makes int.Parse throw, and Main prints the
                    // error.
                    Screen.Toggle(rest.Length == 0 ? 1 : int.Parse(rest));
                    break;
                case "tab":
                    Screen.Tab(rest);
                    break;
                case "back":
                    Screen.Back();
                    break;
                case "answer":
                    // Anything other than exactly yes answers no.
                    Answer(rest == "yes");
                    break;
                case "wait":
                    Thread.Sleep(rest.Length == 0 ? 1000 : int.Parse(rest));
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>
        /// Both callbacks capture the same flag, so alerts and confirms are always answered alike.
        /// </summary>
        static void Answer(bool yes)
        {
            HeadlessPlatform.AnswerAlert = a => yes;
            UserDialogs.AnswerConfirm = message => yes;
        }
    }
}
