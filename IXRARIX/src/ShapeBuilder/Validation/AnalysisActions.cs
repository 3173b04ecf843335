/*
 * Runs the section analyses as validation commands and turns each outcome into an error message,
 * or null when the outcome is as expected. Each command class names its title, the ChangeType that
 * signals completion and its own results check, then hands off to the shared Analysis helper. That
 * helper refuses to run with no shape parts, then waits on SBValidationUI.Instance.MessageEvent
 * for the matching change. The wait ends when the results check first passes or a matching change
 * arrives, and it is compared with whether the script expected failure.
 */
using IXRARIX.UI.Validation;
using static IXRARIX.UI.Validation.Validator;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.ShapeBuilder.Data.Pipeline;
using IXRARIX.ShapeBuilder.Management;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXRARIX.ShapeBuilder.Validation
{
    internal static class Analysis
    {
        /// <summary>
        /// Reports a problem only when the outcome disagrees with the expectation. Example: tokens
        /// ["SimpleAnalysis"] expect success, so worked=false gives "Simple analysis failed";
        /// tokens ["SimpleAnalysis","x"] expect failure, so worked=true gives "succeeded
        /// unexpectedly". Matching outcomes return null.
        /// </summary>
        public static string Validate(bool worked, IReadOnlyList<string> tokens, string title)
        {
            if ( worked == ExpectedToFail(tokens) )
            {
                return (!worked) ? title + " analysis failed" : title + " analysis succeeded unexpectedly.";
            }
            return null;
        }

        public static async Task<string> Validate(string title, IReadOnlyList<string> tokens, ChangeType desired, Func<bool> haveResults)
        {
            // An empty model short-circuits before any waiting, so the script gets a message
            // instead of a task that may never finish.
            if ( !Project.Model.ShapeParts.Any() )
            {
                return "No shapes to analyze.";
            }
            bool value = await Analyze(desired, haveResults);
            return Validate(value, tokens, title);
        }

        private static IReadOnlyProject Project => SB.Controller.Project;

        /// <summary>
        /// The results check runs after subscribing, so results that already exist count as
        /// success without an event, and results that arrive in between are not missed. There is
        /// no timeout.
        /// </summary>
        private static Task<bool> Analyze(ChangeType desired, Func<bool> haveResults)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            // TrySetResult lets whichever comes first, the immediate check or the event, decide
            // the result; any later call leaves the task unchanged.
            Wait(desired, haveResults, tcs);
            if ( haveResults() )
            {
                tcs.TrySetResult(true);
            }
            return tcs.Task;
        }

        private static void Wait(ChangeType desired, Func<bool> haveResults, TaskCompletionSource<bool> tcs)
        {
            EventHandler<ChangeType> handler = null;
            // The handler keeps a reference to itself so it can unsubscribe; it stays attached
            // while changes of other types arrive.
            handler = delegate (object s, ChangeType change)
            {
                RunState runState = OnChange(change, desired, haveResults);
                if ( runState != RunState.Waiting )
                {
                    SBValidationUI.Instance.MessageEvent -= handler;
                    tcs.TrySetResult(runState == RunState.Success);
                }
            };
            SBValidationUI.Instance.MessageEvent += handler;
        }

        /// <summary>
        /// A change of another type keeps waiting; the matching change with no results counts as
        /// failure rather than continuing to wait.
        /// </summary>
        private static RunState OnChange(ChangeType change, ChangeType desired, Func<bool> haveResults)
        {
            if ( change != desired )
            {
                return RunState.Waiting;
            }
            if ( !haveResults() )
            {
                return RunState.Failed;
            }
            return RunState.Success;
        }

        /// <summary>
        /// Any token beyond the command name marks the run as expected to fail; the extra token's
        /// content is not inspected.
        /// </summary>
        private static bool ExpectedToFail(IReadOnlyList<string> tokens)
        {
            return tokens.Count > 1;
        }

        private enum RunState
        {
            Waiting,
            Failed,
            Success
        }
    }

    public class SimpleAnalysis : ActionCommand
    {
        public SimpleAnalysis()
            : base("SimpleAnalysis")
        {
        }

        public override async Task<string> ValidateAsync(IReadOnlyList<string> tokens)
        {
            return await Analysis.Validate("Simple", tokens, ChangeType.SimpleAnalysisDone, HaveResults);
        }

        private static bool HaveResults()
        {
            return Project.SimpleSectionProperties != null;
        }

        private static IReadOnlyProject Project => SB.Controller.Project;
    }

    public class AdvancedAnalysis : ActionCommand
    {
        public AdvancedAnalysis()
            : base("AdvancedAnalysis")
        {
        }

        public override async Task<string> ValidateAsync(IReadOnlyList<string> tokens)
        {
            return await Analysis.Validate("Advanced", tokens, ChangeType.AdvancedAnalysisDone, HaveResults);
        }

        private static bool HaveResults()
        {
            return SB.Controller.Project.AdvSectionProperties != null;
        }
    }

    public class NormalStressAnalysis : ActionCommand
    {
        public NormalStressAnalysis()
            : base("NormalStressAnalysis")
        {
        }
        public override async Task<string> ValidateAsync(IReadOnlyList<string> tokens)
        {
            return await Analysis.Validate("Normal", tokens, ChangeType.NormalStressDone, HaveResults);
        }

        private static bool HaveResults()
        {
            return SB.Controller.Project.NormalStresses != null;
        }
    }

    public class ShearFlowAnalysis : ActionCommand
    {
        public ShearFlowAnalysis()
            : base("ShearFlowAnalysis")
        {
        }

        public override async Task<string> ValidateAsync(IReadOnlyList<string> tokens)
        {
            return await Analysis.Validate("ShearFlow", tokens, ChangeType.ShearFlowDone, HaveResults);
        }

        /// <summary>
        /// A null list and an empty list both count as no shear flow results.
        /// </summary>
        private static bool HaveResults()
        {
            IReadOnlyList<ShearFlowPart> shearFlow = SB.Controller.Project.ShearFlow;
            if ( shearFlow == null )
            {
                return false;
            }
            return shearFlow.Any();
        }
    }
}
