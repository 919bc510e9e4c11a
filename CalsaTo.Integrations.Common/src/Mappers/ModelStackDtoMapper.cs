/*
 * Builds a new ModelStack from a server DTO's id, name, current revision and document metadata;
 * its equality then rests on that id.
 */
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.Mappers
{
    public class ModelStackDtoMapper
    {
        public ModelStack MapToModelStack(ModelStackDto modelStackDto)
        {
            return new ModelStack
            {
                Id = modelStackDto.id,
                DisplayName = modelStackDto.name,
                CurrentRevision = modelStackDto.currentRevision,
                DocumentMetadata = modelStackDto.documentMetadata
            };
        }
    }
}
