/*
 * Legacy features; LegacyFeatureAccess looks them up by their names.
 */
namespace CalsaTo.Integrations.Common.LegacyFeatures
{
    public enum LegacyFeature
    {
        IfcUpload
    }
}
