using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.LegacyFeatures
{
    /// <summary>
    /// The legacy features of one project: offered ones are listed, each switched on or off.
    /// </summary>
    public class LegacyFeatureAccess
    {
        private readonly IDictionary<string, bool> _features;

        public LegacyFeatureAccess(IDictionary<string, bool> features)
        {
            _features = features ?? new Dictionary<string, bool>();
        }

        public bool IsFeatureAvailable(LegacyFeature feature) => _features.ContainsKey(feature.ToString());

        public bool IsFeatureEnabled(LegacyFeature feature) => _features.TryGetValue(feature.ToString(), out var enabled) && enabled;
    }
}
