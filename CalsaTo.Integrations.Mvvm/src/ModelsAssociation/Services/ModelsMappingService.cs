using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services
{
    /// <summary>
    /// The stored associations of the selected project on the signed-in server.
    /// </summary>
    public class ModelsMappingService : IModelsMappingService
    {
        private readonly IModelsMappingStorage _modelsMappingStorage;
        private readonly IModelsProvider _modelsProvider;
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;

        public ModelsMappingService(IModelsMappingStorage modelsMappingStorage, IModelsProvider modelsProvider,
            IBimApiService bimApiService, IAppSettings appSettings)
        {
            _modelsMappingStorage = modelsMappingStorage;
            _modelsProvider = modelsProvider;
            _bimApiService = bimApiService;
            _appSettings = appSettings;
        }

        /// <summary>
        /// True when an open host model has no stored association in the project.
        /// </summary>
        public async Task<bool> CheckMappingChanges(long projectId)
        {
            var mappingState = await _modelsMappingStorage.GetMappingState(_bimApiService.ResourceServerUri, projectId);
            var mappedModelIds = mappingState?.MappingEntries?.Select(i => i.NavisworksModelId).ToList() ?? new List<System.Guid>();
            return _modelsProvider.GetModels(false).Any(i => !mappedModelIds.Contains(i.Guid));
        }

        /// <summary>
        /// Null when nothing is stored for the selected project.
        /// </summary>
        public async Task<List<MappingEntry>> GetMapping()
        {
            var mappingState = await _modelsMappingStorage.GetMappingState(_bimApiService.ResourceServerUri, _appSettings.SelectedProjectId);
            return mappingState?.MappingEntries;
        }
    }
}
