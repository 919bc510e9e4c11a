using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the thread that owns the control: directly when already there,
        /// otherwise through Invoke, which waits for it.
        /// </summary>
        public static void Do<T>(this T control, Action<T> action) where T : Control
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action, control);
            }
            else
            {
                action(control);
            }
        }

        /// <summary>
        /// Starts the asynchronous action on the thread that owns the control and returns its task.
        /// </summary>
        public static Task Do<T>(this T control, Func<T, Task> action) where T : Control
        {
            return control.InvokeRequired ? (Task)control.Invoke(action, control) : action(control);
        }
    }
}
