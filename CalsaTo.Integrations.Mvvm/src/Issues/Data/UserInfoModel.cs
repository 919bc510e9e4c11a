namespace CalsaTo.Integrations.Mvvm.Issues.Data;

/// <summary>
/// A project user as the filters and pickers show it. Models of the same type and user id are
/// equal.
/// </summary>
public class UserInfoModel
{
    public UserInfoModel(long? userId, string firstName, string lastName, string title, long organizationId, string organizationName)
    {
        UserId = userId;
        FirstName = firstName;
        LastName = lastName;
        Title = title;
        OrganizationId = organizationId;
        OrganizationName = organizationName;
    }

    public long? UserId { get; }

    public string FirstName { get; }

    public string LastName { get; }

    public string Title { get; }

    public long OrganizationId { get; }

    public string OrganizationName { get; }

    public virtual string OrganizationDisplayName => OrganizationName;

    public virtual string DisplayName => $"{FirstName} {LastName}".Trim();

    public override bool Equals(object obj)
    {
        return obj != null && obj.GetType() == GetType() && UserId == ((UserInfoModel)obj).UserId;
    }

    public override int GetHashCode()
    {
        return UserId.GetHashCode();
    }
}
