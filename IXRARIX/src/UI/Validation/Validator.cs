using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXRARIX.Core.Utility;

namespace IXRARIX.UI.Validation
{
	/// <summary>
	/// Validation mode: the program runs script files instead of its window.
	/// </summary>
	public static class Validator
	{
		/// <summary>
		/// The validation run. A script is plain text, one command per line: tokens separated by spaces,
		/// where "double quotes" keep a token with spaces together and (x, y) is one token. Blank lines and
		/// lines starting with # are skipped. "Open file" opens a model file (relative to the script);
		/// every other line starts with the name of a registered command. A token $name stands for the
		/// value a command stored under name. Each line is reported as PASS or FAIL in the report file
		/// beside the script (script name + ".results.txt").
		/// </summary>
		public static class Process
		{
			public const string Switch = "-validate";

			private static readonly Dictionary<string, ActionCommand> smActions = new Dictionary<string, ActionCommand>(StringComparer.OrdinalIgnoreCase);
			private static readonly Dictionary<string, double> smVariables = new Dictionary<string, double>();
			private static readonly List<string> smScripts = new List<string>();
			private static readonly Regex smToken = new Regex("\"([^\"]*)\"|\\([^)]*\\)|\\S+");

			/// <summary>
			/// True for "-validate" followed by one or more script files, which the run then takes.
			/// </summary>
			public static bool WantValidationMode(string[] args)
			{
				smScripts.Clear();
				if (args == null || args.Length < 2 || !string.Equals(args[0], Switch, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				smScripts.AddRange(args.Skip(1));
				return true;
			}

			public static void AddAction(ActionCommand action)
			{
				smActions[action.Command] = action;
			}

			/// <summary>
			/// A name is a letter or underscore followed by letters, digits or underscores.
			/// </summary>
			public static bool IsVariableNameInvalid(string name)
			{
				return string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_') || !name.All(c => char.IsLetterOrDigit(c) || c == '_');
			}

			public static void StoreVariable(string name, double value)
			{
				Debugging.AssertCondition(!IsVariableNameInvalid(name), "invalid validation variable name " + name);
				smVariables[name] = value;
			}

			/// <summary>
			/// Runs the scripts, then ends the program: exit code 0 when every line passed, else 1.
			/// </summary>
			public static void RunValidation(string productName, Func<string, string> open, params string[] fileExtensions)
			{
				RunScriptsAsync(productName, open, fileExtensions).ContinueWith(task =>
				{
					if (task.IsFaulted)
					{
						Log.Error("Validation stopped: " + task.Exception.InnerException);
					}
					Environment.Exit(!task.IsFaulted && task.Result == 0 ? 0 : 1);
				});
			}

			/// <summary>
			/// The number of failed lines of all scripts; a script that cannot be read counts as one.
			/// </summary>
			internal static async Task<int> RunScriptsAsync(string productName, Func<string, string> open, string[] fileExtensions)
			{
				int failures = 0;
				foreach (string script in smScripts)
				{
					string reportPath = script + ".results.txt";
					using (var report = new StreamWriter(reportPath))
					{
						report.WriteLine($"{productName} validation of {script}, {DateTime.Now:u}");
						failures += await RunScriptAsync(script, open, fileExtensions, report);
					}
					Log.Information("Validation report: " + reportPath);
				}
				return failures;
			}

			private static async Task<int> RunScriptAsync(string script, Func<string, string> open, string[] fileExtensions, TextWriter report)
			{
				string[] lines;
				try
				{
					lines = File.ReadAllLines(script);
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
				{
					report.WriteLine("FAIL: unable to read the script: " + e.Message);
					return 1;
				}
				smVariables.Clear();
				string folder = Path.GetDirectoryName(Path.GetFullPath(script));
				int passes = 0;
				int failures = 0;
				for (int i = 0; i < lines.Length; i++)
				{
					string line = lines[i].Trim();
					if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
					{
						continue;
					}
					string error;
					try
					{
						error = await RunLineAsync(line, folder, open, fileExtensions);
					}
					catch (Exception e)
					{
						Log.Error("Validation line " + (i + 1) + ": " + e);
						error = e.GetType().Name + ": " + e.Message;
					}
					string result = error == null ? "PASS" : "FAIL";
					report.WriteLine($"{result} {i + 1}: {line}" + (error == null ? string.Empty : " -> " + error));
					Log.Information($"Validation {result} {Path.GetFileName(script)}:{i + 1} {error}");
					if (error == null)
					{
						passes++;
					}
					else
					{
						failures++;
					}
				}
				report.WriteLine($"{passes} passed, {failures} failed");
				return failures;
			}

			private static async Task<string> RunLineAsync(string line, string folder, Func<string, string> open, string[] fileExtensions)
			{
				var tokens = new List<string>();
				foreach (Match match in smToken.Matches(line))
				{
					string token = match.Groups[1].Success ? match.Groups[1].Value : match.Value;
					if (token.Length > 1 && token[0] == '$')
					{
						if (!smVariables.TryGetValue(token.Substring(1), out double value))
						{
							return "Unknown variable " + token;
						}
						token = value.ToString("R", CultureInfo.InvariantCulture);
					}
					tokens.Add(token);
				}
				if (string.Equals(tokens[0], "Open", StringComparison.OrdinalIgnoreCase))
				{
					if (tokens.Count != 2)
					{
						return $"Open: expecting 2 tokens, had {tokens.Count}";
					}
					string path = Path.Combine(folder, tokens[1]);
					if (!fileExtensions.Any(e => path.EndsWith(e, StringComparison.Ordinal)))
					{
						return $"Open: {tokens[1]} is not a {string.Join(", ", fileExtensions)} file";
					}
					return File.Exists(path) ? open(path) : "Open: no such file " + path;
				}
				if (!smActions.TryGetValue(tokens[0], out ActionCommand action))
				{
					return "Unknown command " + tokens[0];
				}
				return await action.ValidateAsync(tokens);
			}
		}
	}
}
