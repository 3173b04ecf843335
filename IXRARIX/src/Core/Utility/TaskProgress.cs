using System.Threading;

namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// Progress of a long job, written by the job as it goes and read by whoever shows it. Cycle
    /// means the job cannot say how far along it is, so only the message counts.
    /// </summary>
    public class TaskProgress
    {
        private string mProgressMessage;
        private bool mCycle;
        private double mProgressFraction;

        public string ProgressMessage
        {
            get => mProgressMessage;
            set
            {
                mProgressMessage = value;
                OnChanged();
            }
        }

        public bool Cycle
        {
            get => mCycle;
            set
            {
                mCycle = value;
                OnChanged();
            }
        }

        /// <summary>
        /// From 0 (started) to 1 (done); values outside are clamped.
        /// </summary>
        public double ProgressFraction
        {
            get => mProgressFraction;
            set
            {
                mProgressFraction = DoubleUtility.Bound(value, 0.0, 1.0);
                OnChanged();
            }
        }

        public virtual void Reset()
        {
            mProgressMessage = null;
            mCycle = false;
            mProgressFraction = 0.0;
            OnChanged();
        }

        protected virtual void OnChanged()
        {
        }
    }

    /// <summary>
    /// Progress of a job that the user may cancel from the progress display.
    /// </summary>
    public class CancelTaskProgress : TaskProgress
    {
        private readonly CancellationTokenSource mSource = new CancellationTokenSource();

        public string Title { get; private set; }

        public void Cancel() => mSource.Cancel();

        public static CancelTaskProgress Build(string title, string message)
        {
            return new CancelTaskProgress { Title = title, ProgressMessage = message, Cycle = true };
        }
    }
}
