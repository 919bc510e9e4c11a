using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Revit.Plugin;
using CalsaTo.Integrations.Revit.Plugin.Commands;
using Xunit;

namespace CalsaTo.Integrations.Revit.Tests
{
    /// <summary>
    /// The plug-in as Revit finds and drives it: through its manifest, its ribbon commands and their command ids.
    /// </summary>
    public class PluginLoadTests
    {
        [Fact]
        public void TheManifestBesideThePlugInNamesItsApplicationClass()
        {
            var folder = Path.GetDirectoryName(typeof(CalsaToPluginLoadProxy).Assembly.Location);
            var addIn = XDocument.Load(Path.Combine(folder, "CalsaTo.Integrations.Revit.Plugin.addin")).Root.Elements("AddIn").Single();

            Assert.Equal("Application", (string)addIn.Attribute("Type"));
            Assert.NotEqual(Guid.Empty, Guid.Parse((string)addIn.Element("AddInId")));
            Assert.NotEmpty((string)addIn.Element("VendorId"));
            var application = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly"))).GetType((string)addIn.Element("FullClassName"), true);
            Assert.True(typeof(IExternalApplication).IsAssignableFrom(application));
        }

        [Fact]
        public void RevitRunsEveryCommandOfTheRibbon()
        {
            Type[] types;
            try
            {
                types = typeof(ExternalCommandLoadProxy).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The WPF pages of the plug-in do not load under Mono.
                types = e.Types.Where(t => t != null).ToArray();
            }

            var commands = types.Where(t => t.Namespace == typeof(ExternalCommandLoadProxy).Namespace && !t.IsAbstract && typeof(IExternalCommand).IsAssignableFrom(t)).ToList();

            Assert.Equal(10, commands.Count);
            foreach (var command in commands)
            {
                // Revit refuses a command class without [Transaction]; this one runs, and tells that the plug-in has
                // not been started here.
                string message = null;
                Assert.Equal(Result.Failed, ExternalCommandData.Run(command, new UIApplication(null), ref message));
                Assert.Equal("The CalsaTo plug-in is not started.", message);
            }
        }

        [Fact]
        public void AReconnectPostsTheCommandIdRevitGivesTheConnectButton()
        {
            // Revit names a ribbon command CustomCtrl_%CustomCtrl_%<tab>%<panel>%<button>; the Connect button is on the
            // help panel. (The ribbon and the button wrapper themselves need WPF.)
            var prefix = (string)typeof(RevitButtonWrapper).GetField("PLUGIN_COMMAND_UNIQUE_NAME", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

            Assert.Equal($"CustomCtrl_%CustomCtrl_%{Resources.RIBBON_TAB_NAME}%{Resources.RIBBON_HELP_SOURCE_TITLE}%", prefix);
        }
    }
}
