namespace CalsaTo.Integrations.OpenCde.Dto
{
  /// <summary>
  /// The user's access to a project, read by name from JSON.
  /// </summary>
  public enum CalvarixProjectAccess
  {
    NONE,
    VIEWER,
    EDITOR,
    ADMIN
  }
}
