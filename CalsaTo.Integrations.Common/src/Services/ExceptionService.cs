using System;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Runs an action and hands a caught exception to the given handler, or to GlobalHandleError
    /// (set by the plug-in's entry point) when none is given. Every caught exception is logged.
    /// </summary>
    public class ExceptionService
    {
        private readonly IApplicationLoggingService _logger;

        public ExceptionService(IApplicationLoggingService logger)
        {
            _logger = logger;
        }

        public Action<Exception> GlobalHandleError { get; set; }

        public void Execute(Action action, Action<Exception> handleError = null)
        {
            Execute<Exception>(action, handleError);
        }

        /// <summary>
        /// Only exceptions of type TException are handled; others propagate.
        /// </summary>
        public void Execute<TException>(Action action, Action<TException> handleError = null)
            where TException : Exception
        {
            try
            {
                action();
            }
            catch (TException ex)
            {
                Handle(ex, handleError == null ? null : e => handleError((TException)e));
            }
        }

        /// <summary>
        /// Returns default(TResult) when a handled exception occurs.
        /// </summary>
        public TResult Execute<TResult, TException>(Func<TResult> func, Action<Exception> handleError = null)
            where TException : Exception
        {
            try
            {
                return func();
            }
            catch (TException ex)
            {
                Handle(ex, handleError);
                return default;
            }
        }

        public Task ExecuteAsyncVoid(Func<Task> action, Action<Exception> handleError = null, Action finallyAction = null)
        {
            return ExecuteAsyncVoid<Exception>(action, handleError, finallyAction);
        }

        /// <summary>
        /// Awaits the action; finallyAction runs after it whether it succeeded or failed.
        /// </summary>
        public async Task ExecuteAsyncVoid<TException>(Func<Task> action, Action<Exception> handleError = null,
            Action finallyAction = null)
            where TException : Exception
        {
            try
            {
                await action();
            }
            catch (TException ex)
            {
                Handle(ex, handleError);
            }
            finally
            {
                finallyAction?.Invoke();
            }
        }

        private void Handle(Exception ex, Action<Exception> handleError)
        {
            _logger?.LogError(ex, ex.Message);
            if (handleError != null)
            {
                handleError(ex);
            }
            else
            {
                GlobalHandleError?.Invoke(ex);
            }
        }
    }
}
