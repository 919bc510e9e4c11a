/*
 * Wraps a UserInfo so it can reach event handlers as standard EventArgs.
 */
using System;
using CalsaTo.Integrations.Common.Dtos;

namespace CalsaTo.Integrations.Common.UI.Models.CustomEventArgs;

public class AddUserEventArgs : EventArgs
{
    public AddUserEventArgs(UserInfo userInfo)
    {
        Value = userInfo;
    }

    public UserInfo Value { get; set; }
}
