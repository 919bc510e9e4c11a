/*
 * Shared System.Drawing colors and brushes for CalsaTo and standard grid columns, headers,
 * borders, progress outlines and the filter row. The brushes are static instances created once and
 * used by every caller, so drawing code must not dispose them.
 */
using System.Drawing;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Constants;

public static class Colors
{
    public static readonly Color CalsaToColumnColor = Color.FromArgb(253, 240, 232);
    public static readonly Brush CalsaToColumnBrush = new SolidBrush(CalsaToColumnColor);

    public static readonly Brush StandardHeaderColumnBrush = new SolidBrush(Color.FromArgb(235, 235, 235));
    public static readonly Brush CalsaToHeaderColumnBrush = new SolidBrush(Color.FromArgb(235, 222, 213));
    
    public static readonly Color BorderColor = Color.FromArgb(212, 212, 212);
    public static readonly Color ProgressBorderColor = Color.DarkGray;
    public static readonly Color GridFilterRowBackgroundColor = Color.LemonChiffon;
}
