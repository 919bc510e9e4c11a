using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Forms;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    /// <summary>
    /// Runs the tests' UI on one thread, as a host's UI thread (Mono's WinForms keeps its message
    /// queue with the first thread that used it), and reaches the controls of the forms it opens.
    /// </summary>
    internal static class Ui
    {
        private static readonly BlockingCollection<Action> Work = StartUiThread();
        private static Exception _eventHandlerError;

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // An exception in an event handler fails the test instead of opening the toolkit's
                // error dialog, which nobody would close.
                Application.ThreadException += (sender, e) => _eventHandlerError = e.Exception;
                foreach (var action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static void Run(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        _eventHandlerError = null;
                        body();
                        ThrowEventHandlerError();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                if (!done.Wait(TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("The UI thread is stuck.");
                }
            }

            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Lets the message loop run until the condition holds.
        /// </summary>
        public static void Pump(Func<bool> until, int timeoutSeconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!until())
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The UI did not get there in time.");
                }

                Application.DoEvents();
                ThrowEventHandlerError();
                Thread.Sleep(5);
            }
        }

        private static void ThrowEventHandlerError()
        {
            if (_eventHandlerError != null)
            {
                ExceptionDispatchInfo.Capture(_eventHandlerError).Throw();
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Picks a day as a user does in the drop-down calendar: the value is set, then the
        /// calendar closes.
        /// </summary>
        public static void PickDate(Control dateSelection, DateTime date)
        {
            var picker = Find<DateTimePicker>(dateSelection, "dateTimePicker");
            picker.Value = date;
            Raise(picker, "OnCloseUp", EventArgs.Empty);
        }

        /// <summary>
        /// Calls a control's own protected event method, as the toolkit does for a user's action.
        /// </summary>
        public static void Raise(object control, string method, EventArgs args)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }
    }

    /// <summary>
    /// Stands in for the message boxes and keeps what they were asked to show.
    /// </summary>
    internal sealed class ShownMessages : IMessageBoxDialog
    {
        public List<string> Messages { get; } = new List<string>();

        public DialogResult ShowWarning(string message) => Add(message);
        public DialogResult ShowWarning(IWin32Window owner, string message) => Add(message);
        public DialogResult ShowError(string message) => Add(message);

        public DialogResult ShowMessageBoxDialog(IWin32Window owner, IProcessService processService, string message, string messageTitle,
            string windowTitle, string buttonText, DialogResult dialogResult = DialogResult.None, bool hasLink = false,
            string linkText = null, string linkAddress = null) => Add(message);

        public void Show(IWin32Window owner, string message, string title) => Add(message);
        public void Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) => Add(message);

        private DialogResult Add(string message)
        {
            Messages.Add(message);
            return DialogResult.OK;
        }

        public static ShownMessages Install()
        {
            var messages = new ShownMessages();
            MessageBoxDialog.SetProxyForTesting(messages);
            return messages;
        }
    }

    internal static class Wait
    {
        /// <summary>
        /// Polls a value until it is as expected; work done in the background needs a moment.
        /// </summary>
        public static T Until<T>(Func<T> get, Func<T, bool> done, int timeoutSeconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            var value = get();
            while (!done(value) && DateTime.UtcNow < end)
            {
                Thread.Sleep(20);
                value = get();
            }

            return value;
        }
    }
}
