namespace CalsaTo.Integrations.Common.HeapAnalytics.Events
{
    /// <summary>
    /// Where in the plug-in an analytics event was raised.
    /// </summary>
    public enum Areas
    {
        Navisworks,
        Revit,
        Ribbon,
        Panel,
        IssuesPanel,
        Messages,
        ModalWindow,
        IssuesFromClashes,
        ClashesList,
        CreateIssueSetForm,
        AssociateModels,
        ModelSelectionDialog,
        Model,
        File
    }
}
