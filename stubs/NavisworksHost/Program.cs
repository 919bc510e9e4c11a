// Host example: the Navisworks host's part only. It loads the plug-in assembly the way the host does
// (scanning its [Plugin] classes into plug-in records), creates the command handler and calls its start,
// then presses the ribbon buttons named on the command line and prints each button's state.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Windows;
using NavisworksApplication = Autodesk.Navisworks.Api.Application;

namespace NavisworksHost
{
    internal static class Program
    {
        private const string PluginAssembly = "CalsaTo.Integrations.Navisworks.Plugin.dll";

        [STAThread]
        private static int Main(string[] commands)
        {
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginAssembly));
            foreach (var type in LoadableTypes(plugin).Where(t => !t.IsAbstract && typeof(Plugin).IsAssignableFrom(t)))
            {
                var attribute = type.GetCustomAttribute<PluginAttribute>();
                if (attribute == null)
                    continue;
                var id = $"{attribute.Name}.{attribute.DeveloperId}";
                NavisworksApplication.Plugins.Records[id] = typeof(DockPanePlugin).IsAssignableFrom(type)
                    ? new DockPanePluginRecord(() => (DockPanePlugin)Activator.CreateInstance(type))
                    : new PluginRecord(() => (Plugin)Activator.CreateInstance(type));
                Console.WriteLine($"plug-in {id}");
            }

            var mainWindow = new Form { Text = "Navisworks (host example)" };
            NavisworksApplication.Gui.MainWindow = mainWindow;
            var handlerRecord = NavisworksApplication.Plugins.FindPlugin("CalsaToRibbonCommandHandler.ACX");
            try
            {
                // The ribbon layout file would declare the tab; the host example builds it.
                ComponentManager.Ribbon = new RibbonControl();
                ComponentManager.Ribbon.Tabs.Add(new RibbonTab { Id = "CalsaToRibbonCommandHandler.ACX.ID_CalsaToTab", Title = "CalsaTo" });
            }
            catch (Exception e)
            {
                Console.WriteLine($"ribbon: {e.GetType().Name}: {e.Message}");
            }

            CommandHandlerPlugin handler;
            try
            {
                handler = (CommandHandlerPlugin)handlerRecord.TryLoadPlugin();
                handler.Strings["CurrentCultureKey"] = "en-US";
                handler.HostLoad();
                Pump();
            }
            catch (Exception e)
            {
                Console.WriteLine($"start failed: {e}");
                return 1;
            }

            foreach (var command in commands)
            {
                Console.WriteLine($"press {command}: {handler.ExecuteCommand(command)}");
                Pump();
                var state = handler.CanExecuteCommand(command);
                Console.WriteLine($"  enabled={state.IsEnabled} visible={state.IsVisible} checked={state.IsChecked}");
            }

            NavisworksApplication.OnGuiDestroying();
            return 0;
        }

        /// <summary>Types whose WPF dependencies are missing (as under Mono) are skipped.</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>ExecuteCommand returns at once; the work continues on the message loop.</summary>
        private static void Pump()
        {
            var until = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < until)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
