using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Models
{
    /// <summary>
    /// Collection of preferred orders for showing model mappings.
    /// </summary>
    public static class ModelMappingSortingOrders
    {
        /// <summary>
        /// Default orders for showing model mappings.
        /// </summary>
        public static ReadOnlyDictionary<MappingsSortingCriteria, List<MappingStatus>> Orders { get; } =
           new ReadOnlyDictionary<MappingsSortingCriteria, List<MappingStatus>>(
               new Dictionary<MappingsSortingCriteria, List<MappingStatus>>
               {
                    {
                        MappingsSortingCriteria.MappingStatusOne,
                                new List<MappingStatus>
                                {
                                    MappingStatus.Model,
                                    MappingStatus.SuggestedModel,
                                    MappingStatus.NotMapped
                                }
                    },
                    {
                        MappingsSortingCriteria.MappingStatusTwo,
                                new List<MappingStatus>
                                {
                                    MappingStatus.SuggestedModel,
                                    MappingStatus.NotMapped,
                                    MappingStatus.Model
                                }
                    },
                    {
                        MappingsSortingCriteria.MappingStatusThree,
                                new List<MappingStatus>
                                {
                                    MappingStatus.NotMapped,
                                    MappingStatus.Model,
                                    MappingStatus.SuggestedModel
                                }
                    }
               });
    }
}
