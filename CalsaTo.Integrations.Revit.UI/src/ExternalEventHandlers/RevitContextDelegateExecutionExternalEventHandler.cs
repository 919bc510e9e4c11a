/*
 * Runs delegates inside Revit's API context for callers outside it. ExecuteAsync queues a delegate
 * with a TaskCompletionSource and raises an ExternalEvent. When Revit later calls Execute, that
 * call runs one queued item and completes its task with the result or the exception, then raises
 * the event again while items remain. The ConcurrentQueue is the only state shared between the
 * calling threads and Execute.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.ErrorHandling;

namespace CalsaTo.Integrations.Revit.UI.ExternalEventHandlers;

public class RevitContextDelegateExecutionExternalEventHandler : IExternalEventHandler
{
	private readonly ExternalEvent _runDelegateExecutionEvent;
	private readonly ErrorHandingService _errorHandingService;

	private readonly ConcurrentQueue<DelegateTaskData> _delegatesDataForExecution =
		new ConcurrentQueue<DelegateTaskData>();

	public RevitContextDelegateExecutionExternalEventHandler(ErrorHandingService errorHandingService)
	{
		_runDelegateExecutionEvent = ExternalEvent.Create(this);
		_errorHandingService = errorHandingService;
	}

	public Task<object> ExecuteAsync<TParameters>(Delegate delegateObj, TParameters parameters)
	{
		return ScheduleDelegateExecution<object>(delegateObj, parameters);
	}

	private Task<object> ScheduleDelegateExecution<TParams>(
		Delegate delegateObj,
		TParams delegateParameters
	)
	{
		try
		{
			// Continuations of this task may run inline when Execute completes it, which puts them
			// inside the Revit API context.
			TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
			_delegatesDataForExecution.Enqueue(
				new DelegateTaskData
				{
					Delegate = delegateObj,
					TaskCompletionSource = taskCompletionSource,
					Parameters = delegateParameters
				}
			);
			_runDelegateExecutionEvent.Raise();
			return taskCompletionSource.Task;
		}
		catch (Exception e)
		{
			_errorHandingService.HandleError(e);
			throw;
		}
	}

	public void Execute(UIApplication app)
	{
		try
		{
			// if queue is empty do nothing
			if (!_delegatesDataForExecution.TryDequeue(out DelegateTaskData? command))
			{
				return;
			}

#pragma warning disable S2583 // Conditionally executed code should be reachable
			if (command == null)
			{
				throw new InvalidOperationException($"{nameof(command)} must be not null.");
			}
#pragma warning restore S2583 // Conditionally executed code should be reachable


			try
			{
				// A non-null Parameters object is passed as a single argument, and null means a
				// call with no arguments; a delegate with any other parameter count faults the
				// task.
				dynamic? taskResult = command.Parameters != null
					? command.Delegate.DynamicInvoke(command.Parameters)
					: command.Delegate.DynamicInvoke();
				command.TaskCompletionSource.SetResult(taskResult);
			}
			catch (Exception ex)
			{
				// DynamicInvoke wraps failures inside the delegate in TargetInvocationException;
				// these fault the caller's task instead of escaping to Revit.
				command.TaskCompletionSource.TrySetException(ex);
			}
		}
		catch (Exception e)
		{
			_errorHandingService.HandleError(e);
			throw;
		}
		finally
		{
			// execute again if there are still some commands
			if (!_delegatesDataForExecution.IsEmpty)
			{
				// Each Execute call runs only one item, so raising the event again is what drains
				// the rest of the queue.
				_runDelegateExecutionEvent.Raise();
			}
		}
	}

	public string GetName()
	{
		return nameof(RevitContextDelegateExecutionExternalEventHandler);
	}

	private class DelegateTaskData
	{
		public Delegate Delegate { get; set; }
		public object Parameters { get; set; }
		public TaskCompletionSource<object> TaskCompletionSource { get; set; }
	}
}
