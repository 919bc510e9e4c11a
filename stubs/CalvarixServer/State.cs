// Part of the Calvarix stand-in (see CalvarixServer.cs): the in-memory state, read from seed.json at start.
// Field names are the seed's JSON names; answers are rendered from these records per request.
#pragma warning disable CS0649 // fields filled from the seed by Newtonsoft
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvarixStub
{
    /// <summary>The plug-in update descriptor, served as it stands; a test may change its fields.</summary>
    public sealed class PluginUpdateDescriptor
    {
        public string latestVersion;
        public string minimumVersion;
        public string criticalVersion;
        public DateTime? updateDeadline;
        public string installerUrl;
        public string releaseNotes;
    }

    internal sealed class ServerInfo
    {
        public string product = "Calvarix";
        public string version = "1.0.0";
        public bool orthographicViewpoints;
    }

    internal sealed class User
    {
        public long userId;
        public string email;
        public string userFirstName;
        public string userLastName;
        public string title;
        public long organizationId;
        public string organizationName;
    }

    internal sealed class Member
    {
        public long userId;
        public string accessLevel = "EDITOR";
    }

    internal sealed class Project
    {
        public long id;
        public string name;
        public string shortName;
        public bool enabledForBim;
        public List<Member> members = new List<Member>();
        public Dictionary<string, bool> legacyFeatures = new Dictionary<string, bool>();

        public Member MemberOf(long userId) => members.FirstOrDefault(m => m.userId == userId);
    }

    internal sealed class Revision
    {
        public string id;
        public string fileName;
        public long size;
        public int versionNumber;
        public long uploadedBy;
        public DateTime uploadedOn;
        public bool projectWide;
        public List<long> sharedWith = new List<long>();

        public bool VisibleTo(long userId) => projectWide || uploadedBy == userId || sharedWith.Contains(userId);
    }

    internal sealed class ModelStack
    {
        public string id;
        public long projectId;
        public string name;
        public string documentNumber;
        public string discipline;
        public List<Revision> revisions = new List<Revision>();
    }

    internal sealed class Comment
    {
        public Guid id = Guid.NewGuid();
        public string text;
        public long createdBy;
        public DateTime createdOn;
    }

    internal sealed class Subject
    {
        public string modelStackId;
        public string modelRevisionId;
    }

    internal sealed class Issue
    {
        public Guid id;
        public long projectId;
        public string issueNumber;
        public string title;
        public string description;
        public string type = "Issue";
        public string status = "Open";
        public string priority;
        public long? assigneeUserId;
        public List<long> ownerUserIds = new List<long>();
        public DateTime? dueDate;
        public long createdBy;
        public DateTime createdOn;
        public long? lastModifiedBy;
        public DateTime? lastModifiedOn;
        public JToken clashMetadata;
        public List<Subject> subjects = new List<Subject>();
        public List<Comment> comments = new List<Comment>();
        public List<string> viewpointIds = new List<string>();
        public List<JObject> activities = new List<JObject>();
    }

    internal sealed class IssueSet
    {
        public Guid id;
        public long projectId;
        public string name;
        public string status = "Open";
        public List<Guid> issueIds = new List<Guid>();
        public List<long> owners = new List<long>();
        public List<long> contributors = new List<long>();
        public List<long> viewers = new List<long>();
        public List<string> comments = new List<string>();
        public string startDate;
        public string endDate;
    }

    internal sealed class State
    {
        public ServerInfo server = new ServerInfo();
        public int accessTokenLifetimeSeconds = 3600;
        public List<string> oauthClients = new List<string>();
        public PluginUpdateDescriptor pluginUpdate = new PluginUpdateDescriptor();
        public List<User> users = new List<User>();
        public List<Project> projects = new List<Project>();
        public List<ModelStack> modelStacks = new List<ModelStack>();
        public List<IssueSet> issueSets = new List<IssueSet>();
        public List<Issue> issues = new List<Issue>();
        public Dictionary<string, JToken> viewpoints = new Dictionary<string, JToken>();

        public static State Load(string seedFilePath)
        {
            var state = JsonConvert.DeserializeObject<State>(File.ReadAllText(seedFilePath),
                new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc })
                ?? throw new InvalidDataException("Empty seed file: " + seedFilePath);
            foreach (var issue in state.issues.Where(i => i.lastModifiedOn == null))
            {
                issue.lastModifiedBy = issue.createdBy;
                issue.lastModifiedOn = issue.createdOn;
            }
            return state;
        }

        public User FindUser(long id) => users.FirstOrDefault(u => u.userId == id);

        /// <summary>A login hint is a user's e-mail (any case) or user id.</summary>
        public User FindUserByHint(string hint) =>
            users.FirstOrDefault(u => string.Equals(u.email, hint, StringComparison.OrdinalIgnoreCase)
                                      || u.userId.ToString() == hint);

        public IEnumerable<IssueSet> SetsOf(Issue issue) => issueSets.Where(s => s.issueIds.Contains(issue.id));
    }
}
