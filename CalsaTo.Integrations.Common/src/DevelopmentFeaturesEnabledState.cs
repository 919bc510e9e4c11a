using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Static holder for the set of enabled development features; the private constructor means it
    /// is only used through its static members.
    /// </summary>
    public class DevelopmentFeaturesEnabledState
    {
        // The set of features that are enabled in development environments.
        // Initialized at application startup.
        private static HashSet<string> _developmentFeaturesEnabled;

        private DevelopmentFeaturesEnabledState()
        {
        }

        /// <summary>
        /// Initialize the singleton development environment features enabled state, using the
        /// given app settings.
        /// </summary>
        /// <exception cref="ArgumentNullException">if <paramref name="appSettings"/> is
        /// null.</exception>
        public static void Initialize(IAppSettings appSettings)
        {
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }

            _developmentFeaturesEnabled = appSettings.GetDevelopmentFeaturesEnabled();
        }

        /// <summary>
        /// Returns false until Initialize has run, and for any name not in the set; matching
        /// follows the set's comparer.
        /// </summary>
        public static bool IsFeatureEnabled(string featureName)
        {
            return _developmentFeaturesEnabled != null &&
                   _developmentFeaturesEnabled.Contains(featureName);
        }

        /// <summary>
        /// Creates the set lazily so a default can be added before or without Initialize, but a
        /// later Initialize replaces the whole set and drops these defaults.
        /// </summary>
        private static void SetFeatureEnabledByDefault(string featureName)
        {
            if (_developmentFeaturesEnabled == null)
            {
                _developmentFeaturesEnabled = new HashSet<string>();
            }

            if (!_developmentFeaturesEnabled.Contains(featureName))
            {
                _developmentFeaturesEnabled.Add(featureName);
            }
        }
    }
}
