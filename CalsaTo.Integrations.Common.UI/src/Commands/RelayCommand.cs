/*
 * Implements WPF ICommand over either a synchronous action or an async delegate, with an optional
 * predicate that decides whether the command can execute. A volatile busy flag blocks re-entry
 * while a run is in progress. Async delegates run on a thread-pool task, so requery requests are
 * sent back through the Dispatcher captured at construction. Exceptions go to ErrorHandler when
 * one is set. Otherwise they are rethrown: inline on the synchronous path, or on the UI dispatcher
 * for async runs.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using CalsaTo.Integrations.Common.ErrorHandling;
using System.Windows.Threading;

namespace CalsaTo.Integrations.Common.UI.Commands;

public class RelayCommand : ICommand
{
    private readonly Action<object> _execute;
    private readonly Func<object, Task> _executeAsync;

    private readonly Predicate<object> _canExecute;
    private readonly Dispatcher _uiDispatcher;
    /// <summary>
    /// Written by the background task and read by CanExecute on the UI thread, so it is volatile.
    /// </summary>
    private volatile bool _isExecuting;

    public ErrorHandler ErrorHandler { get; set; }

    public RelayCommand(Action<object> execute, Predicate<object> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        _execute = execute;
        _canExecute = canExecute;
        // Captures the creating thread's dispatcher, so the command should be built on the UI
        // thread for requery invalidations to land there.
        _uiDispatcher = Dispatcher.CurrentDispatcher;
    }

    public RelayCommand(Action<object> execute)
        : this(execute, null)
    { }

    public RelayCommand(Func<object, Task> executeAsync, Predicate<object> canExecute)
    {
        if (executeAsync == null)
        {
            throw new ArgumentNullException(nameof(executeAsync));
        }

        _executeAsync = executeAsync;
        _canExecute = canExecute;
        _uiDispatcher = Dispatcher.CurrentDispatcher;
    }

    public RelayCommand(Func<object, Task> executeAsync)
        : this(executeAsync, null)
    { }

    public bool CanExecute(object parameter)
    {
        // Returns false while any run is in progress, which disables bound controls and prevents a
        // second concurrent execution.
        if (_isExecuting)
        {
            return false;
        }

        // A null predicate means the command is always executable when idle.
        return _canExecute == null || _canExecute(parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        // Subscribers are forwarded to CommandManager.RequerySuggested, so CanExecute is
        // re-queried only when WPF raises that event or InvalidateCanExecute asks for it.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
    
    private void InvalidateCanExecute()
    {
        // Posted asynchronously to the captured dispatcher because callers run on a thread-pool
        // thread.
        _uiDispatcher.BeginInvoke((Action)(() => CommandManager.InvalidateRequerySuggested()));
    }

    public void Execute(object parameter)
    {
        if (_execute != null)
        {
            _isExecuting = true;
            try
            {
                _execute(parameter);
            }
            catch (Exception e)
            {
                if (ErrorHandler != null)
                {
                    ErrorHandler.HandleError(e);
                }
                else
                {
                    // With no handler, the bare throw rethrows to the caller with the original
                    // stack intact, after the finally block clears the busy flag.
                    throw;
                }
            }
            finally
            {
                _isExecuting = false;
            }
        }
        else if (_executeAsync != null)
        {
            // Step into a relay runner, this guarantees that execute delegate won't run on the UI thread.
            _isExecuting = true;
            Task.Run(async () =>
            {
                InvalidateCanExecute();

                try
                {
                    await _executeAsync(parameter);
                }
                catch (Exception e)
                {
                    if (ErrorHandler != null)
                    {
                        ErrorHandler.HandleError(e);
                    }
                    else
                    {
                        // Rethrowing via ExceptionDispatchInfo on the UI dispatcher keeps the
                        // original stack trace and raises the error on the UI thread, not on the
                        // unobserved task.
                        _uiDispatcher.BeginInvoke((Action)(() => ExceptionDispatchInfo.Capture(e).Throw()));
                    }
                }
                finally
                {
                    // Cleared before invalidating, so the requery triggered next sees the command
                    // as idle again.
                    _isExecuting = false;

                    try
                    {
                        InvalidateCanExecute();
                    }
                    catch (Exception)
                    {
                        // Ignored
                    }
                }
            });
        }
        else
        {
            throw new InvalidOperationException("Can't execute command, action is not specified");
        }
    }
}
