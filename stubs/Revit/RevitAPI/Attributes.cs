// Stand-in for Autodesk.Revit.Attributes (RevitAPI.dll), written from the calls the project makes (not the real API).
using System;

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// Revit also has TransactionMode.ReadOnly and JournalingMode.NoCommandData; these stubs keep
    /// one value each.
    /// </summary>
    public enum TransactionMode { Manual }
    public enum RegenerationOption { Manual }
    public enum JournalingMode { UsingCommandData }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { Mode = mode; } public TransactionMode Mode { get; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute { public RegenerationAttribute(RegenerationOption option) { Option = option; } public RegenerationOption Option { get; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute { public JournalingAttribute(JournalingMode mode) { Mode = mode; } public JournalingMode Mode { get; } }
}
