/*
 * Reads the clash highlight colours that Navisworks uses for the first and second object of a
 * clash and returns each one packed into a uint. Each method holds an option lock while it reads,
 * takes the root option set from that lock, and reads the red, green and blue floats from a fixed
 * option path. It then builds a Navisworks Color from those three channels and converts it with
 * ColorConverter.ColorToUint.
 */
using Autodesk.Navisworks.Api.Interop;

namespace CalsaTo.Integrations.Navisworks.UI
{
    public class RootOptionsProvider
    {
        /// <summary>
        /// Returns the colour for the first clashing object. It reads the three "object1" channel
        /// options and passes them unchanged into the Color constructor.
        /// </summary>
        public static uint GetClashItem1HighlightingColor()
        {
            // https://forums.autodesk.com/t5/navisworks-api/clasher-custom-colors/m-p/5073439#M7489
            using (LcUOptionLock srcOptLock = new LcUOptionLock())
            {
                // The root option set is taken through the lock, and the lock is disposed when the
                // using block ends after the return value is built.
                LcUOptionSet optionRoot = LcUOption.GetRoot(srcOptLock);
                double red = optionRoot.GetFloat("tools.clash.custom_highlight_color.object1.red");
                double green = optionRoot.GetFloat("tools.clash.custom_highlight_color.object1.green");
                double blue = optionRoot.GetFloat("tools.clash.custom_highlight_color.object1.blue");
                Autodesk.Navisworks.Api.Color navisworksColor = new Autodesk.Navisworks.Api.Color(red, green, blue);
                return ColorConverter.ColorToUint(navisworksColor);
            }
        }

        /// <summary>
        /// Does the same as GetClashItem1HighlightingColor but reads the "object2" channel options
        /// for the second clashing object.
        /// </summary>
        public static uint GetClashItem2HighlightingColor()
        {
            // https://forums.autodesk.com/t5/navisworks-api/clasher-custom-colors/m-p/5073439#M7489
            using (LcUOptionLock srcOptLock = new LcUOptionLock())
            {
                LcUOptionSet optionRoot = LcUOption.GetRoot(srcOptLock);
                double red = optionRoot.GetFloat("tools.clash.custom_highlight_color.object2.red");
                double green = optionRoot.GetFloat("tools.clash.custom_highlight_color.object2.green");
                double blue = optionRoot.GetFloat("tools.clash.custom_highlight_color.object2.blue");
                Autodesk.Navisworks.Api.Color navisworksColor = new Autodesk.Navisworks.Api.Color(red, green, blue);
                return ColorConverter.ColorToUint(navisworksColor);
            }
        }
    }
}
