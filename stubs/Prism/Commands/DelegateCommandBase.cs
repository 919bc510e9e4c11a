// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

    public event EventHandler CanExecuteChanged;

    bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

    void ICommand.Execute(object parameter) => Execute(parameter);

    protected abstract bool CanExecute(object parameter);

    protected abstract void Execute(object parameter);

    /// <summary>Raised on the context the command was made on, if there was one.</summary>
    private void RaiseCanExecuteChanged()
    {
        var context = _synchronizationContext;
        if (context != null && context != SynchronizationContext.Current)
        {
            context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
        }
        else
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises CanExecuteChanged whenever a property on the path changes, for paths such as
    /// () => A or () => A.B; when A changes, B is watched on A's new value.
    /// </summary>
    protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
    {
        PropertyNode first = null;
        Expression expression = propertyExpression.Body;
        while (expression is MemberExpression member)
        {
            first = new PropertyNode(member.Member, first, RaiseCanExecuteChanged);
            expression = member.Expression;
        }
        first?.SetOwner((expression as ConstantExpression)?.Value);
    }

    private sealed class PropertyNode(MemberInfo member, PropertyNode next, Action changed)
    {
        private INotifyPropertyChanged _owner;

        public void SetOwner(object owner)
        {
            if (_owner != null)
            {
                _owner.PropertyChanged -= OnPropertyChanged;
            }
            _owner = owner as INotifyPropertyChanged;
            if (_owner != null)
            {
                _owner.PropertyChanged += OnPropertyChanged;
            }
            next?.SetOwner(owner == null ? null : Read(owner));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == member.Name)
            {
                next?.SetOwner(Read(_owner));
                changed();
            }
        }

        private object Read(object owner) =>
            member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)member).GetValue(owner);
    }
}
