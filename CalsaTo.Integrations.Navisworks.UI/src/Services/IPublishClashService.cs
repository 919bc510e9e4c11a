/*
 * Publishes new clashes or updates existing ones asynchronously. It reports through a cancellable
 * progress and returns the import results.
 */
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Navisworks.UI.Services
{
    public interface IPublishClashService
    {
        Task<IList<ImportResult<ClashSync>>> PublishOrUpdateClashesAsync(IList<ClashSync> clashesToPublish, ICancellableProgress cancellableProgress, bool canCreateLowerQualitySnapshot);
    }
}
