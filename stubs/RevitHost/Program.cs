// Host example: plays Revit's part for the CalsaTo plug-in: loads it the way Revit loads an add-in (the application
// class and assembly named by the .addin manifest beside it), calls its start, presses the ribbon buttons named on the
// command line and shuts it down. Usage: RevitHost [--model <name>] <button name | "..."> ...
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            var controlled = new ControlledApplication("Autodesk Revit 2024", "2024", "20240101_1515(x64)", "2024.2", LanguageType.English_USA);
            var uiControlled = new UIControlledApplication(controlled);
            var buttons = args.ToList();
            var model = buttons.IndexOf("--model");
            if (model >= 0)
            {
                var document = new Document(buttons[model + 1], Path.Combine(Path.GetTempPath(), buttons[model + 1] + ".rvt"));
                document.ActiveView = document.AddElement(new View3D { Name = "{3D}" });
                uiControlled.Application.ActiveDocument = document;
                buttons.RemoveRange(model, 2);
            }

            // Takes exactly one .addin file from the host's own folder and throws otherwise,
            // unlike Revit, which reads every manifest in its add-in folders.
            var manifest = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.addin").Single();
            var addIn = XDocument.Load(manifest).Root.Elements("AddIn").Single(a => (string)a.Attribute("Type") == "Application");
            var pluginPath = Path.Combine(Path.GetDirectoryName(manifest), (string)addIn.Element("Assembly"));
            var pluginClass = (string)addIn.Element("FullClassName");
            Console.WriteLine($"add-in {Path.GetFileName(manifest)}: {pluginClass} from {Path.GetFileName(pluginPath)}");
            var plugin = (IExternalApplication)Assembly.LoadFrom(pluginPath).CreateInstance(pluginClass, false);
            Console.WriteLine($"OnStartup: {plugin.OnStartup(uiControlled)}");
            controlled.RaiseApplicationInitialized(uiControlled.Application);
            var uiApplication = new UIApplication(uiControlled.Application);
            Idle(uiApplication);

            foreach (var name in buttons)
            {
                Console.WriteLine($"{name}: {Press(uiControlled, uiApplication, name)}");
                Idle(uiApplication);
            }

            Console.WriteLine($"OnShutdown: {plugin.OnShutdown(uiControlled)}");
            return 0;
        }

        private static string Press(UIControlledApplication uiControlled, UIApplication uiApplication, string name)
        {
            if (name == "...")
            {
                var ellipses = Autodesk.Windows.ComponentManager.Ribbon.Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Source.Items)
                    .OfType<Autodesk.Windows.RibbonFlowPanel>().SelectMany(f => f.Items).OfType<Autodesk.Windows.RibbonButton>().First();
                ellipses.CommandHandler.Execute(ellipses);
                return "pressed";
            }

            var button = uiControlled.RecordedButtons.FirstOrDefault(b => b.Name == name);
            if (button == null)
            {
                return "no such button";
            }

            var type = Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true);
            var availability = button.AvailabilityClassName == null ? null : (IExternalCommandAvailability)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.AvailabilityClassName, true));
            // Availability is asked with an empty category set, where Revit passes the categories
            // of the current selection.
            if (!button.Enabled || availability?.IsCommandAvailable(uiApplication, new CategorySet()) == false)
            {
                return "not available";
            }

            string message = null;
            var result = ExternalCommandData.Run(type, uiApplication, ref message);
            return message == null ? result.ToString() : $"{result} ({message})";
        }

        /// <summary>
        /// What the host does when idle: runs the raised external events, raises Idling and pumps the messages.
        /// </summary>
        private static void Idle(UIApplication uiApplication)
        {
            for (var i = 0; i < 20; i++)
            {
                ExternalEvent.ExecutePending(uiApplication);
                uiApplication.RaiseIdling();
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
