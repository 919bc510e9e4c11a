/*
 * String keys shared between dialog callers and the service's parameter handling.
 */
namespace CalsaTo.Integrations.Dialogs;

public static class ParameterKeys
{
	public const string OwnerWindowHandle = nameof(OwnerWindowHandle);
	public const string CommentText = nameof(CommentText);
}
