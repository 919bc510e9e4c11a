/*
 * Serializable publish settings that wrap one ModelStackIdentifier and can be constructed only
 * inside this assembly. Equality and the hash code both defer to the wrapped identifier, so two
 * configurations match exactly when their identifiers match on all four fields.
 */
using System.Runtime.Serialization;

namespace CalsaTo.Integrations.Revit.UI.DTOs;

[DataContract]
public class PublishConfiguration
{
	[DataMember] private ModelStackIdentifier modelStackIdentifier;

	internal PublishConfiguration(ModelStackIdentifier modelStackIdentifier)
	{
		this.modelStackIdentifier = modelStackIdentifier;
	}

	public ModelStackIdentifier ModelStackIdentifier => modelStackIdentifier;

	public override bool Equals(object obj)
	{
		if (!(obj is PublishConfiguration))
		{
			return false;
		}

		var publishConfiguration = (PublishConfiguration)obj;
		return modelStackIdentifier.Equals(publishConfiguration.modelStackIdentifier);
	}

	public override int GetHashCode()
	{
		var hash = 17 * 31;
		hash = hash + modelStackIdentifier.GetHashCode();
		return hash;
	}
}
