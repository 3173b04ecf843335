using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRARIX.Core.Utility;

namespace IXRARIX.UI.Validation
{
	/// <summary>
	/// A command of a validation script. A script line is its tokens, the first naming the command; the
	/// command carries the line out and answers null when it passes, else why it failed.
	/// </summary>
	public abstract class ActionCommand
	{
		protected ActionCommand(string command)
		{
			Command = command;
		}

		public string Command { get; }

		public abstract Task<string> ValidateAsync(IReadOnlyList<string> tokens);

		protected string CheckNumberOfTokens(IReadOnlyList<string> tokens, int expected)
		{
			return tokens.Count == expected ? null : $"Syntax Error: expecting {expected} tokens, had {tokens.Count}";
		}

		/// <summary>
		/// Null when the token is one of the options, ignoring case.
		/// </summary>
		protected string CheckSingleInputToken(string token, IReadOnlyList<string> options)
		{
			return options.Any(o => string.Equals(o, token, StringComparison.OrdinalIgnoreCase))
				? null
				: $"Syntax Error: '{token}' is not one of {string.Join(", ", options)}";
		}

		/// <summary>
		/// The failure text, headed once by the command's name; never null, since null means a pass.
		/// </summary>
		protected string Fail(string message)
		{
			string heading = Command + ": ";
			if (string.IsNullOrEmpty(message))
			{
				return heading + "failed";
			}
			return message.StartsWith(heading, StringComparison.Ordinal) ? message : heading + message;
		}

		/// <summary>
		/// Passes when the values agree to four significant figures, as expected values are written.
		/// </summary>
		protected string ValidateValue(double expected, double actual)
		{
			return DoubleUtility.EngineeringEquals(expected, actual) ? null : Fail($"expected {expected}, actual {actual}");
		}
	}

	/// <summary>
	/// A command that finishes its line at once.
	/// </summary>
	public abstract class SynchronousActionCommand : ActionCommand
	{
		protected SynchronousActionCommand(string command)
			: base(command)
		{
		}

		protected abstract string Validate(IReadOnlyList<string> tokens);

		public sealed override Task<string> ValidateAsync(IReadOnlyList<string> tokens)
		{
			return Task.FromResult(Validate(tokens));
		}
	}
}
