using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IXRARIX.Core.Utility;

namespace IXRARIX.UI.Dialogs
{
    /// <summary>
    /// A progress window run on a thread of its own, so that it keeps drawing while the main thread is busy.
    /// </summary>
    public class ThreadedProgress
    {
        private Dispatcher mDispatcher;
        private Window mWindow;

        /// <param name="owner">The window to centre on.</param>
        /// <param name="canCancel">True offers a Cancel button that cancels the progress.</param>
        public void Start(CancelTaskProgress progress, Window owner, bool canCancel)
        {
            // The owner's position is read here, on the caller's thread, because the owner window
            // cannot be read from the progress thread.
            Rect bounds = owner != null ? new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight) : SystemParameters.WorkArea;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var panel = new StackPanel { Margin = new Thickness(12) };
                panel.Children.Add(new TextBlock { Text = progress.ProgressMessage, Margin = new Thickness(0, 0, 0, 8) });
                panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 16 });
                if (canCancel)
                {
                    var cancel = new Button { Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0), Padding = new Thickness(12, 2, 12, 2) };
                    cancel.Click += (s, e) => progress.Cancel();
                    panel.Children.Add(cancel);
                }
                mWindow = new Window
                {
                    Title = progress.Title,
                    Content = panel,
                    Width = 320,
                    SizeToContent = SizeToContent.Height,
                    WindowStyle = WindowStyle.ToolWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Left = bounds.Left + (bounds.Width - 320) / 2,
                    Top = bounds.Top + bounds.Height / 2 - 50
                };
                mDispatcher = Dispatcher.CurrentDispatcher;
                // Closing the window shuts down its dispatcher, so Dispatcher.Run returns and the
                // thread ends.
                mWindow.Closed += (s, e) => mDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                mWindow.Show();
                // The signal is set only after mDispatcher and mWindow are assigned. Start waits
                // for it, so a Stop that follows at once finds them.
                ready.Set();
                Dispatcher.Run();
            });
            // WPF windows need an STA thread. As a background thread it never keeps the process
            // alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }

        public void Stop()
        {
            // The window is closed on its own thread. Clearing the dispatcher makes a second Stop
            // do nothing.
            mDispatcher?.BeginInvoke(new System.Action(() => mWindow.Close()));
            mDispatcher = null;
        }
    }
}
