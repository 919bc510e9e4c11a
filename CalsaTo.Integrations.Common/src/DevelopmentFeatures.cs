namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Names of the development features that the DevelopmentFeaturesEnabled setting can switch on.
    /// </summary>
    public static class DevelopmentFeatures
    {
        public const string OpenCDEProto = "OpenCDEProto";
    }
}
