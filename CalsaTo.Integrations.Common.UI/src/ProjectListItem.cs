/*
 * Holds a project's id, display text and model-coordination flag as an immutable item for a
 * list-button control, built either directly or from a project record.
 */
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.UI.Interfaces;

namespace CalsaTo.Integrations.Common.UI
{
    public class ProjectListItem : IListButtonItem
    {
        public ProjectListItem(long id, string text, bool modelCoordinationEnabled)
        {
            Id = id;
            Text = text;
            ModelCoordinationEnabled = modelCoordinationEnabled;
        }

        public long Id { get; }
        public string Text { get; }
        public bool ModelCoordinationEnabled { get; }

        /// <summary>
        /// The display text is taken from the project's ShortName.
        /// </summary>
        public static ProjectListItem FromProject(Project project)
        {
            return new ProjectListItem(project.Id, project.ShortName, project.EnabledForModelCoordination);
        }
    }
}
