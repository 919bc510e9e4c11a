using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Mappers;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services
{
    /// <summary>
    /// The models of both sides: the host application lists its own, the server's model stacks of
    /// the project are read here.
    /// </summary>
    public abstract class ModelsProvider : IModelsProvider
    {
        private readonly IBimApiService _bimApiService;

        protected ModelsProvider(IBimApiService bimApiService)
        {
            _bimApiService = bimApiService;
        }

        public async Task<IList<MappingStackModel>> GetCalvarixModels(long projectId)
        {
            var mapper = new ModelStackDtoMapper();
            var modelStacks = await _bimApiService.ListModelStacks(projectId, CancellationToken.None);
            return modelStacks
                .Select(mapper.MapToModelStack)
                .Select(i => new MappingStackModel { Id = i.Id, DisplayName = i.DisplayName })
                .ToList();
        }

        public abstract IList<Model> GetModels(bool includeHidden);
    }
}
