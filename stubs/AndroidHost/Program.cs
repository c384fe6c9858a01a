// The phone: starts the app's launcher activity, shows the screen as text and turns each typed
// line into a touch. Type "help" for the commands.
using System;
using System.Globalization;
using System.Linq;

namespace AndroidHost
{
    static class Program
    {
        const string Help = @"tap TEXT [#N]       tap a button, image, row or alert button by text or x:Name (#N: the N-th, from 0)
type NAME TEXT      type into an entry
enter NAME TEXT     type into an entry and press its Return key
pick NAME ITEM      pick an item in a picker (NAME -: the open choice dialog)
toggle NAME         toggle a switch
date [NAME] DATE    set a date picker, dd/MM/yyyy (no NAME: the open date dialog)
media PATH          the image file the camera or gallery hands back
back | resume | screen | quit
NAME: an x:Name, placeholder or title; one with spaces in double quotes, e.g. pick ""Current likelihood"" Possible";

        static void Main()
        {
            var screen = Screen.Start();
            while (true)
            {
                Console.Write(screen.Text());
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit")
                    break;
                try
                {
                    Run(screen, line.Trim());
                }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("?? " + e.Message);
                }
            }
            screen.Quit();
        }

        static void Run(Screen screen, string line)
        {
            var words = line.Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            var first = NameAndRest(rest);
            switch (words[0])
            {
                case "tap":
                    var at = rest.LastIndexOf(" #", StringComparison.Ordinal);
                    if (at > 0 && int.TryParse(rest.Substring(at + 2), out var index))
                        screen.Tap(rest.Substring(0, at), index);
                    else
                        screen.Tap(rest);
                    break;
                case "type":
                    screen.Type(first[0], first.ElementAtOrDefault(1) ?? "");
                    break;
                case "enter":
                    screen.Type(first[0], first.ElementAtOrDefault(1) ?? "", true);
                    break;
                case "pick":
                    screen.Pick(first[0] == "-" ? null : first[0], first.ElementAtOrDefault(1) ?? "");
                    break;
                case "toggle":
                    screen.Toggle(rest.Trim('"'));
                    break;
                case "date":
                    var date = DateTime.ParseExact(first.Last(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    screen.SetDate(first.Length > 1 ? first[0] : null, date);
                    break;
                case "media":
                    Screen.SetMediaFile(rest);
                    break;
                case "back":
                    screen.Back();
                    break;
                case "resume":
                    screen.Resume();
                    break;
                case "screen":
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        // The NAME at the start of a line's rest (in double quotes if it has spaces), then the rest.
        static string[] NameAndRest(string rest)
        {
            var end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
            if (end < 0)
                return rest.Split(' ', 2);
            return new[] { rest.Substring(1, end - 1), rest.Substring(end + 1).TrimStart() };
        }
    }
}
