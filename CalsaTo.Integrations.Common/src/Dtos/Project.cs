using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.Common.Dtos
{
    /// <summary>
    /// A project of the signed-in user; equal when the ids are equal.
    /// </summary>
    public class Project : IEquatable<Project>
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }

        [JsonProperty("enabledForBim")]
        public bool EnabledForModelCoordination { get; set; }

        public AccessLevel? AccessLevel { get; set; }
        public ProjectPermissionsDto Permissions { get; set; }

        /// <summary>
        /// The legacy features offered on the project, by name, each with whether it is switched on.
        /// </summary>
        public Dictionary<string, bool> LegacyFeatures { get; set; }

        public bool Equals(Project other) => other != null && other.Id == Id;

        public override bool Equals(object obj) => Equals(obj as Project);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
