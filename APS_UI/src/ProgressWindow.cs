using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace APS_UI
{
    /// <summary>
    /// Small dialog that runs an operation on a BackgroundWorker once it is shown and closes itself
    /// when the operation ends. The operation is called as (BackgroundWorker, DoWorkEventArgs,
    /// object[] args); an exception it throws is kept in ExceptionCaught.
    /// </summary>
    internal class ProgressWindow : Form
    {
        private readonly Delegate _operation;
        private readonly object[] _args;
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        private readonly ProgressBar _progressBar;
        private readonly Button _btnCancel;

        /// <summary>
        /// The exception the operation threw, or null when it ended normally.
        /// </summary>
        internal Exception ExceptionCaught { get; private set; }

        /// <param name="showMarquee">Shows a moving bar; otherwise the bar follows
        /// worker.ReportProgress.</param>
        /// <param name="allowCancel">Shows a Cancel button that calls worker.CancelAsync; the
        /// operation decides whether to stop.</param>
        internal ProgressWindow(Delegate operation, object[] args, string title, string text,
            bool showMarquee, bool allowCancel)
        {
            _operation = operation;
            _args = args;

            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, allowCancel ? 110 : 75);

            Controls.Add(new Label { Text = text, Location = new Point(12, 10), Size = new Size(296, 20) });
            _progressBar = new ProgressBar
            {
                Location = new Point(12, 36), Size = new Size(296, 22),
                Style = showMarquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks
            };
            Controls.Add(_progressBar);

            if (allowCancel)
            {
                _btnCancel = new Button { Text = "Cancel", Location = new Point(233, 72), Size = new Size(75, 25) };
                _btnCancel.Click += (s, e) => { _btnCancel.Enabled = false; _worker.CancelAsync(); };
                Controls.Add(_btnCancel);
                CancelButton = _btnCancel;
            }

            _worker.WorkerReportsProgress = !showMarquee;
            _worker.WorkerSupportsCancellation = allowCancel;
            _worker.DoWork += Worker_DoWork;
            _worker.ProgressChanged += (s, e) => _progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _worker.RunWorkerAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The window stays until the operation ends.
            if (_worker.IsBusy)
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _worker.Dispose();
            base.Dispose(disposing);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _operation.DynamicInvoke(_worker, e, _args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ExceptionCaught = e.Error;
            Close();
        }
    }
}
