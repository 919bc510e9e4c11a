/*
 * Checks that the en-US folder beside the assembly holding the ribbon command handler contains the
 * ribbon layout and the string files named by the plug-in attributes.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Navisworks.Plugin;
using CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins;
using Xunit;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    /// <summary>
    /// The ribbon layout and the string files the plug-ins declare ship in the language folder
    /// beside the plug-in, where the host reads them.
    /// </summary>
    public class RibbonFilesTests
    {
        [Fact]
        public void TheShippedLayoutHoldsTheTabAndTheStringsTheCulture()
        {
            var handler = typeof(CalsaToRibbonCommandHandler);
            var folder = Path.Combine(Path.GetDirectoryName(handler.Assembly.Location), "en-US");
            var layout = XDocument.Load(Path.Combine(folder, handler.GetCustomAttribute<RibbonLayoutAttribute>().FileName));
            // Matching on the local name ignores the layout's XML namespace, and sorting the ids
            // makes their order in the file irrelevant.
            string[] IdsOf(string element) => layout.Descendants().Where(e => e.Name.LocalName == element)
                .Select(e => (string)e.Attribute("Id")).OrderBy(id => id).ToArray();
            string[] StringsOf(System.Type plugin) => File.ReadAllLines(Path.Combine(folder, plugin.GetCustomAttribute<StringsAttribute>().FileName));

            Assert.Equal(new[] { handler.GetCustomAttribute<RibbonTabAttribute>().Id }, IdsOf("RibbonTab"));
            // Split('=')[1] takes the text after the first '=', up to any second one, and
            // CultureInfo then checks that it names en-US.
            var culture = StringsOf(handler).Single(line => line.StartsWith("CurrentCultureKey=")).Split('=')[1];
            Assert.Equal("en-US", new CultureInfo(culture).Name);
            Assert.Contains(StringsOf(typeof(CalsaToDockPanePublishPlugin)), line => line.StartsWith("DisplayName="));
        }
    }
}
