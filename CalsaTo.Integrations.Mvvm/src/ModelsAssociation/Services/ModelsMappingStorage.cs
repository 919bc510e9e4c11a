using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.Providers;
using CalsaTo.Integrations.Mvvm.Services;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services
{
    /// <summary>
    /// Keeps the associations in one JSON file per host application under local application data,
    /// by data source URL and then by project.
    /// </summary>
    public class ModelsMappingStorage : IModelsMappingStorage
    {
        private readonly IStorageService _storageService = new StorageService();
        private readonly IStreamProvider _streamProvider;

        public ModelsMappingStorage(IHostApplicationService hostApplicationService)
        {
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Calvarix", $"ModelsMapping-{hostApplicationService.HostApplication}.json");
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            _streamProvider = new FileStreamProvider(filePath);
        }

        /// <summary>
        /// Null when nothing is stored for the project.
        /// </summary>
        public async Task<MappingState> GetMappingState(string dataSourceUrl, long projectId)
        {
            var mappings = await Read();
            return mappings != null && mappings.TryGetValue(dataSourceUrl, out var projects) && projects.TryGetValue(projectId, out var state)
                ? state
                : null;
        }

        /// <summary>
        /// Replaces what is stored for the state's project and keeps the other projects and sources.
        /// </summary>
        public async Task Save(string dataSourceUrl, MappingState mappingState)
        {
            var mappings = await Read() ?? new Dictionary<string, Dictionary<long, MappingState>>();
            if (!mappings.TryGetValue(dataSourceUrl, out var projects))
            {
                projects = new Dictionary<long, MappingState>();
                mappings[dataSourceUrl] = projects;
            }

            projects[mappingState.ProjectId] = mappingState;
            using (var stream = _streamProvider.CreateWriteStream())
            {
                await _storageService.Write(mappings, stream);
            }
        }

        private async Task<Dictionary<string, Dictionary<long, MappingState>>> Read()
        {
            using (var stream = _streamProvider.CreateReadStream())
            {
                return await _storageService.Read<Dictionary<string, Dictionary<long, MappingState>>>(stream);
            }
        }
    }
}
