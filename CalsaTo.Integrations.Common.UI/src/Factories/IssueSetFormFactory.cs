/*
 * Builds IssueSetForm instances from five services supplied once at construction. Each
 * CreateIssueSetForm call returns a new form that shares those same service objects, so callers
 * need only the factory rather than every dependency.
 */
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Forms;

namespace CalsaTo.Integrations.Common.UI.Factories
{    
    public class IssueSetFormFactory
    {
        readonly IBimApiService bimApiService;
        readonly IApplicationLoggingService applicationLoggingService;
        readonly IAppSettings appSettings;
        /// <summary>
        /// The global:: prefix resolves Analytics from the root namespace, so no nearer type or
        /// namespace with that name can be picked up instead.
        /// </summary>
        readonly global::CalsaTo.Integrations.Common.HeapAnalytics.Analytics analytics;
        readonly ICommonProjectDataService commonProjectDataService;

        public IssueSetFormFactory(IBimApiService bimApiService, IApplicationLoggingService applicationLoggingService,
                               IAppSettings appSettings, global::CalsaTo.Integrations.Common.HeapAnalytics.Analytics analytics, ICommonProjectDataService commonProjectDataService)
        {
            this.bimApiService = bimApiService;
            this.applicationLoggingService = applicationLoggingService;
            this.appSettings = appSettings;
            this.analytics = analytics;
            this.commonProjectDataService = commonProjectDataService;
        }

        /// <summary>
        /// Nothing is cached: every call yields a separate form, which the caller owns.
        /// </summary>
        public IssueSetForm CreateIssueSetForm()
        {
            return new IssueSetForm(
                    bimApiService,
                    applicationLoggingService,
                    appSettings,
                    analytics,
                    commonProjectDataService
                    );
        }
    }
}
