/*
 * Opaque handle whose equality and hash come from a GUID generated per instance, so it works as a
 * dictionary key and two tokens match only if they are the same instance.
 */
using System;

namespace CalsaTo.Integrations.Dialogs;

public class WindowToken
{
	private readonly Guid _token;

	public WindowToken()
	{
		_token = Guid.NewGuid();
	}

	public bool Equals(WindowToken other)
	{
		return other != null && Equals(_token, other._token);
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(this, obj))
		{
			return true;
		}
		return Equals(obj as WindowToken);
	}

	public override int GetHashCode()
	{
		return _token.GetHashCode();
	}
}
