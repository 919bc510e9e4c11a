/*
 * Holds a project id and a model stack id, set once in the constructor and exposed read-only.
 */
namespace CalsaTo.Integrations.Revit.UI.DTOs;

public class ModelStackIdPair
{
	private long projectId;
	private string modelStackId;

	public ModelStackIdPair(long projectId, string modelStackId)
	{
		this.projectId = projectId;
		this.modelStackId = modelStackId;
	}

	public long ProjectId => projectId;

	public string ModelStackId => modelStackId;
}
