using System.Text.RegularExpressions;
using ConsolePhone;
using Dinghy.Console;

namespace Dinghy.Tests
{
    /// <summary>
    /// Runs the app as a user does: the head starts it on the console phone with a phone storage
    /// folder, and commands are typed into the screen loop.
    /// </summary>
    public static class AppDriver
    {
        public static string Screen { get; private set; }

        /// <summary>Starts the app with a fresh (or the given) storage; account is the one sign-in signs in.</summary>
        public static string Start(string account, string storage = null)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", storage ?? ServerFixture.Fresh("phone"));
            Environment.SetEnvironmentVariable("MSAL_STANDIN_ACCOUNT", account);
            Head.Start(TextWriter.Null);
            return Screen = Phone.Screen();
        }

        /// <summary>Starts the tester account (linked to household 68063) and signs in: the tabs show.</summary>
        public static string SignedIn()
        {
            Start("tester@mail.example");
            return Do("tap " + Number("Logg inn"));
        }

        public static string Do(string command) => Screen = Phone.Execute(command);

        /// <summary>The number of the innermost actionable element whose line, or whose block, holds text.</summary>
        public static int Number(string text)
        {
            var lines = Screen.Split('\n');
            foreach (var found in Enumerable.Range(0, lines.Length).Where(i => lines[i].Contains(text)))
            {
                for (var i = found; i >= 0; i--)
                {
                    var match = Regex.Match(lines[i], @"\[(\d+)\]");
                    if (match.Success && (i == found || Indent(lines[i]) < Indent(lines[found])))
                        return int.Parse(match.Groups[1].Value);
                }
            }
            throw new InvalidOperationException($"No element with \"{text}\" on the screen:\n{Screen}");
        }

        public static string Tap(string text) => Do("tap " + Number(text));

        private static int Indent(string line) => line.Length - line.TrimStart().Length;
    }
}
