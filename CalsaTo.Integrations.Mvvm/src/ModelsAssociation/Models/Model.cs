using System;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

/// <summary>
/// A model open in the host application.
/// </summary>
public class Model
{
    public string FileName { get; set; }

    public Guid Guid { get; set; }
}
