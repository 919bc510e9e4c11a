/*
 * Static pens built from the shared border colors; they are shared instances, so callers must not
 * dispose them.
 */
using System.Drawing;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Constants;

public static class DrawingPens
{
    public static readonly Pen BorderColorPen = new Pen(Colors.BorderColor);
    public static readonly Pen ProgressBorderColorPen = new Pen(Colors.ProgressBorderColor);
}
