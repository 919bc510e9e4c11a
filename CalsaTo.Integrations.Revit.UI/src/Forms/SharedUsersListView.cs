/*
 * WinForms list that shows a set of shared users grouped by organization, with each user's access
 * level in a second column. Assigning SharedUsers clears the list and sorts the users by
 * organization name, then first name, then last name. It then builds one item per user and wraps
 * each run of consecutive items that share an organization id in its own group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Revit.UI.Forms;

public class SharedUsersListView : ListView
{
	private ISet<SharedUser> _sharedUsers = new HashSet<SharedUser>();
	private const int ACCESS_LEVEL_COLUMN_WIDTH = 100;
	private IContainer components;

	public SharedUsersListView()
	{
		InitializeComponent();
	}

	public ISet<SharedUser> SharedUsers
	{
		get
		{
			return _sharedUsers;
		}
		set
		{
			// The field keeps the assigned set itself; assigning null clears the list and leaves
			// it empty.
			_sharedUsers = value;
			ClearSharedUsers();
			if (_sharedUsers != null)
			{
				ListViewItem[] array = CreateItemsForSharedUsers(_sharedUsers);
				// Groups are built from the already sorted items and added before them, and each
				// item already carries its group membership when it is added.
				ListViewGroup[] range = CreateGroupsForSharedUsers(array, this);
				base.Groups.AddRange(range);
				base.Items.AddRange(array);
			}
		}
	}

	private void ClearSharedUsers()
	{
		Items.Clear();
		Groups.Clear();
	}

	private ListViewItem[] CreateItemsForSharedUsers(ISet<SharedUser> sharedUsers)
	{
		IOrderedEnumerable<SharedUser> orderedEnumerable = from su in sharedUsers
			orderby su.userInfo.organizationName, su.userInfo.userFirstName, su.userInfo.userLastName
			select su;
		List<ListViewItem> list = new List<ListViewItem>();
		foreach (SharedUser user in orderedEnumerable)
		{
			list.Add(CreateItemForUser(user));
		}
		return list.ToArray();
	}

	private ListViewGroup[] CreateGroupsForSharedUsers(ListViewItem[] userItems, ListView listView)
	{
		List<ListViewGroup> list = new List<ListViewGroup>();
		ListViewGroup listViewGroup = null;
		foreach (ListViewItem listViewItem in userItems)
		{
			SharedUser sharedUser = (SharedUser)listViewItem.Tag;
			// A new group starts whenever the organization id differs from the previous item's;
			// sorted users with ids 1, 1, 2 yield two groups. Tag holds the id stored by
			// CreateGroupForOrganization.
			if (listViewGroup == null || (long)listViewGroup.Tag != sharedUser.userInfo.organizationId)
			{
				listViewGroup = CreateGroupForOrganization(sharedUser);
				list.Add(listViewGroup);
			}
			listViewGroup.Items.Add(listViewItem);
		}
		return list.ToArray();
	}

	private ListViewGroup CreateGroupForOrganization(SharedUser user)
	{
		return new ListViewGroup(user.userInfo.organizationName, HorizontalAlignment.Left)
		{
			Tag = user.userInfo.organizationId
		};
	}

	private ListViewItem CreateItemForUser(SharedUser user)
	{
		ListViewItem listViewItem = new ListViewItem();
		// Tag keeps the SharedUser so that grouping can read the organization back from the item.
		listViewItem.Tag = user;
		listViewItem.Text = user.userInfo.title + " " + user.userInfo.userFirstName + " " + user.userInfo.userLastName;
		listViewItem.SubItems.Add(ReadableAccessLevel(user.accessLevel));
		return listViewItem;
	}

	private string ReadableAccessLevel(AccessLevel? accessLevel)
	{
		if (!accessLevel.HasValue)
		{
			return "";
		}
		if (accessLevel.GetValueOrDefault() == AccessLevel.EDITOR)
		{
			return "Editor";
		}
		if (accessLevel.GetValueOrDefault() == AccessLevel.ADMIN)
		{
			return "Administrator";
		}
		// Any value other than EDITOR or ADMIN throws, which aborts the whole SharedUsers
		// assignment after the list was already cleared.
		throw new Exception("Unknown access level : " + accessLevel);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
	}
}
