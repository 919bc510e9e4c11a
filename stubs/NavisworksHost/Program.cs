// Host example: the Navisworks host's part only. It loads the plug-in assembly the way the host does
// (scanning its [Plugin] classes into plug-in records with the strings of their .name files, and the tabs of
// the ribbon layout into the ribbon), creates the command handler and calls its start,
// then presses the ribbon buttons named on the command line and prints each button's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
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
            // The plug-in's layout and string files lie in its language folder.
            var languageFolder = Path.Combine(Path.GetDirectoryName(plugin.Location), NavisworksApplication.Version.RuntimeLanguage);
            ComponentManager.Ribbon = new RibbonControl();
            foreach (var type in LoadableTypes(plugin).Where(t => !t.IsAbstract && typeof(Plugin).IsAssignableFrom(t)))
            {
                var attribute = type.GetCustomAttribute<PluginAttribute>();
                if (attribute == null)
                    continue;
                var id = $"{attribute.Name}.{attribute.DeveloperId}";
                var strings = ReadStrings(Path.Combine(languageFolder, type.GetCustomAttribute<StringsAttribute>().FileName));
                NavisworksApplication.Plugins.Records[id] = typeof(DockPanePlugin).IsAssignableFrom(type)
                    ? new DockPanePluginRecord(() => WithStrings((DockPanePlugin)Activator.CreateInstance(type), strings))
                    : new PluginRecord(() => WithStrings((Plugin)Activator.CreateInstance(type), strings));
                Console.WriteLine($"plug-in {id}: {strings["DisplayName"]}");

                var layout = type.GetCustomAttribute<RibbonLayoutAttribute>();
                if (layout == null)
                    continue;
                foreach (var tab in XDocument.Load(Path.Combine(languageFolder, layout.FileName)).Descendants().Where(e => e.Name.LocalName == nameof(RibbonTab)))
                {
                    var ribbonTab = new RibbonTab { Id = $"{id}.{tab.Attribute("Id").Value}", Title = tab.Attribute("Title").Value };
                    ComponentManager.Ribbon.Tabs.Add(ribbonTab);
                    Console.WriteLine($"ribbon tab {ribbonTab.Id} \"{ribbonTab.Title}\" from {layout.FileName}");
                }
            }

            var mainWindow = new Form { Text = "Navisworks (host example)" };
            NavisworksApplication.Gui.MainWindow = mainWindow;
            var handlerRecord = NavisworksApplication.Plugins.FindPlugin("CalsaToRibbonCommandHandler.ACX");

            CommandHandlerPlugin handler;
            try
            {
                handler = (CommandHandlerPlugin)handlerRecord.TryLoadPlugin();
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

        /// <summary>The "key=value" lines of a plug-in's .name file.</summary>
        private static Dictionary<string, string> ReadStrings(string path) =>
            File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());

        private static T WithStrings<T>(T plugin, Dictionary<string, string> strings) where T : Plugin
        {
            foreach (var entry in strings)
                plugin.Strings[entry.Key] = entry.Value;
            return plugin;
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
