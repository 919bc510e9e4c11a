/*
 * Static mappers that copy user-info and issue-set DTO fields, one to one, into the immutable
 * models the issue filters list and compare.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;

namespace CalsaTo.Integrations.Mvvm.Issues.Data;

public static class IssuesFiltersMapper
{
    public static UserInfoModel GetUserInfoModel(UserInfo userInfo)
    {
        return new UserInfoModel(userInfo.userId, userInfo.userFirstName, userInfo.userLastName, userInfo.title,
            userInfo.organizationId, userInfo.organizationName);
    }

    public static IssueSetModel GetIssueSetModel(IssueSetDto issueSetDto)
    {
        return new IssueSetModel(issueSetDto.Id, issueSetDto.Name);
    }
}
