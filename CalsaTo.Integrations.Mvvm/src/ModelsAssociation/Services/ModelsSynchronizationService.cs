using System;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services
{
    /// <summary>
    /// Works out how the open host models stand against the stored associations and announces it:
    /// Disabled without a signed-in user or open models, Warning when nothing is associated,
    /// Update when an open model is missing from the associations, Normal otherwise.
    /// </summary>
    public class ModelsSynchronizationService : IModelsSynchronizationService
    {
        private readonly IModelsMappingService _modelsMappingService;
        private readonly IModelsProvider _modelsProvider;
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;

        public ModelsSynchronizationService(IModelsMappingService modelsMappingService, IModelsProvider modelsProvider,
            IBimApiService bimApiService, IAppSettings appSettings)
        {
            _modelsMappingService = modelsMappingService;
            _modelsProvider = modelsProvider;
            _bimApiService = bimApiService;
            _appSettings = appSettings;
        }

        public event Action<ModelsSynchronizationArgs> SynchronizationStateChanged;

        public async Task Synchronize()
        {
            if (!_bimApiService.UserHasAuthenticated || !_modelsProvider.GetModels(false).Any())
            {
                SetSynchronizationState(ModelsSynchronizationState.Disabled);
            }
            else if ((await _modelsMappingService.GetMapping())?.Any() != true)
            {
                SetSynchronizationState(ModelsSynchronizationState.Warning);
            }
            else
            {
                SetSynchronizationState(await _modelsMappingService.CheckMappingChanges(_appSettings.SelectedProjectId)
                    ? ModelsSynchronizationState.Update
                    : ModelsSynchronizationState.Normal);
            }
        }

        public void SetSynchronizationState(ModelsSynchronizationState state)
        {
            SynchronizationStateChanged?.Invoke(new ModelsSynchronizationArgs(state));
        }
    }
}
