// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.Linq.Expressions;

namespace Prism.Commands;

/// <summary>
/// Null delegates are accepted here and fail only when called, whereas Prism's constructor throws
/// ArgumentNullException.
/// </summary>
public class DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : DelegateCommandBase
{
    public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
    {
    }

    public void Execute() => executeMethod();

    public bool CanExecute() => canExecuteMethod();

    protected override void Execute(object parameter) => Execute();

    protected override bool CanExecute(object parameter) => CanExecute();

    public DelegateCommand ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }
}

public class DelegateCommand<T>(Action<T> executeMethod, Func<T, bool> canExecuteMethod) : DelegateCommandBase
{
    public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
    {
    }

    public void Execute(T parameter) => executeMethod(parameter);

    protected override void Execute(object parameter) => Execute((T)parameter);

    protected override bool CanExecute(object parameter) => canExecuteMethod((T)parameter);

    public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }
}
