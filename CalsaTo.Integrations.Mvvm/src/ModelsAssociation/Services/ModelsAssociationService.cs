/*
 * Returns the Calvarix models of a project that have a confirmed mapping to one of the host models
 * the provider currently lists. Three inputs are combined: host models from IModelsProvider
 * (hidden ones only when requested), the project's Calvarix models, and the stored mapping state
 * looked up by the BIM API resource server URI and the project id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services
{
    public class ModelsAssociationService : IModelsAssociationService
    {
        private readonly IModelsProvider _modelsProvider;
        private readonly IModelsMappingStorage _modelsMappingStorage;
        private readonly IBimApiService _bimApiService;

        public ModelsAssociationService(IModelsMappingStorage modelsMappingStorage, IModelsProvider modelsProvider, IBimApiService bimApiService)
        {
            _modelsMappingStorage = modelsMappingStorage ?? throw new ArgumentNullException(nameof(modelsMappingStorage));
            _modelsProvider = modelsProvider ?? throw new ArgumentNullException(nameof(modelsProvider));
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
        }

        /// <summary>
        /// A Calvarix model is kept only if some mapping entry links its Id to a NavisworksModelId
        /// equal to the Guid of a listed host model.
        /// </summary>
        public async Task<List<MappingStackModel>> GetAssociatedModelsAsync(long projectId, bool includeHidden)
        {
            var models = _modelsProvider.GetModels(includeHidden);
            var calvarixModels = await _modelsProvider.GetCalvarixModels(projectId);
            // A null state or null entry list makes the `== true` test fail for every model, so
            // the result is an empty list rather than an exception.
            var confirmedModels = await _modelsMappingStorage.GetMappingState(_bimApiService.ResourceServerUri, projectId);

            //get calvarix models that are in models and confirmed mapping
            var visibleConfirmedModels = calvarixModels
                .Where(m => confirmedModels?.MappingEntries?.Any(x => x.CalvarixModelId == m.Id && models.Any(v => v.Guid.Equals(x.NavisworksModelId))) == true)
                .ToList();

            // The result keeps the order of calvarixModels. Example: Calvarix A, B and C, entries
            // A→g1 and B→g2, host models containing only g1 → [A].
            return calvarixModels.Where(m => visibleConfirmedModels.Any(x => x.Id == m.Id)).ToList();
        }
    }
}
