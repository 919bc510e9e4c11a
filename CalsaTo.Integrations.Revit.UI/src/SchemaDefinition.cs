/*
 * Declares a storage schema described by its name, its vendor id, an identifying GUID and a list
 * of key names.
 */
using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Revit.UI;

public interface SchemaDefinition
{
    string Name { get; }
    string VendorId { get; }
    Guid SchemaGuid { get; }
    List<string> Keys { get; }
}
