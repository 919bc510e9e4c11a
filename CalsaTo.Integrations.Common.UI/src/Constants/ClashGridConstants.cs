/*
 * Defines the Guid that identifies the clash grid's filter row.
 */
using System;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Constants;

public static class ClashGridConstants
{
    public static readonly Guid FilterRowId = Guid.Empty;
}
