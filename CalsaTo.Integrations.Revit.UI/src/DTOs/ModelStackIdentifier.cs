/*
 * Serializable value naming a model stack by project id, stack id and both display names. The
 * DataMember marks sit on the private fields, so the contract serializer writes them directly.
 * Equality compares all four fields and the hash code mixes the same four, so instances with equal
 * fields match as dictionary or set keys.
 */
using System.Runtime.Serialization;

namespace CalsaTo.Integrations.Revit.UI.DTOs;

[DataContract]
public class ModelStackIdentifier
{
	[DataMember] private long projectId;
	[DataMember] private string modelStackId;
	[DataMember] private string projectName;
	[DataMember] private string modelStackName;

	public ModelStackIdentifier(long projectId, string modelStackId, string projectName, string modelStackName)
	{
		this.projectId = projectId;
		this.modelStackId = modelStackId;
		this.projectName = projectName;
		this.modelStackName = modelStackName;
	}

	public override bool Equals(object obj)
	{
		if (!(obj is ModelStackIdentifier))
		{
			return false;
		}

		var modelStackIdentifier = (ModelStackIdentifier)obj;
		return
			projectId.Equals(modelStackIdentifier.projectId) &&
			modelStackId.Equals(modelStackIdentifier.modelStackId) &&
			modelStackName.Equals(modelStackIdentifier.modelStackName) &&
			projectName.Equals(modelStackIdentifier.projectName);
	}

	public override int GetHashCode()
	{
		// The hash starts at 527 (17 * 31) and adds the project id hash, then multiplies by 31
		// before adding each string hash.
		var hash = 17 * 31;
		hash = hash + projectId.GetHashCode();
		hash = hash * 31 + modelStackId.GetHashCode();
		hash = hash * 31 + projectName.GetHashCode();
		hash = hash * 31 + modelStackName.GetHashCode();
		return hash;
	}

	public long ProjectId => projectId;

	public string ModelStackId => modelStackId;

	public string ProjectName => projectName;

	public string ModelStackName => modelStackName;
}
