using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cyberen.ShellTools
{
	/// <summary>
	/// Splits command lines into arguments and joins arguments into command lines.
	/// </summary>
	public static class CommandTokenizer {
		/// <summary>
		/// Joins arguments into one command line that Windows' rules read back as the same
		/// arguments: an argument that is empty or holds spaces or quotes is quoted, its quotes and
		/// the backslashes before them (or before the closing quote) are escaped.
		/// </summary>
		public static string Combine(string[] args) {
			return string.Join(" ", args.Select(Quote));
		}

		private static string Quote(string arg) {
			if (arg.Length > 0 && !arg.Any(c => c == ' ' || c == '\t' || c == '"' || c == '\''))
				return arg;

			var sb = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in arg) {
				if (c == '\\') {
					backslashes++;
					continue;
				}
				// Backslashes before a quote are doubled, and the quote itself is escaped.
				sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				sb.Append(c);
				backslashes = 0;
			}
			// Backslashes before the closing quote are doubled too.
			sb.Append('\\', backslashes * 2);
			return sb.Append('"').ToString();
		}

		/// <summary>
		/// Splits a command line at white space: double quotes group, and a backslash takes the next
		/// character as it is. The first token is the program, the rest its arguments.
		/// </summary>
		public static string[] Tokenize(string commandLine) {
			var tokens = new List<string>();
			var token = new StringBuilder();
			bool quoted = false, inToken = false;

			for (int i = 0; i < commandLine.Length; i++) {
				char c = commandLine[i];
				if (c == '\\' && i + 1 < commandLine.Length) {
					token.Append(commandLine[++i]);
					inToken = true;
				} else if (c == '"') {
					quoted = !quoted;
					inToken = true;
				} else if (char.IsWhiteSpace(c) && !quoted) {
					if (inToken)
						tokens.Add(token.ToString());
					token.Clear();
					inToken = false;
				} else {
					token.Append(c);
					inToken = true;
				}
			}
			if (inToken)
				tokens.Add(token.ToString());

			return tokens.ToArray();
		}
	}
}
