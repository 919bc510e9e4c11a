/*
 * Lists the models loaded in the open Navisworks document as Model entries holding a display name
 * and GUID. Each loaded model's root item is checked first. An item that has a model and at least
 * one child without a model is reported as one model. Otherwise its model-bearing children are
 * searched recursively, which is how combined models are unpacked. Hidden items are skipped unless
 * includeHidden is true, and the collected list is deduplicated with ModelComparer.
 */
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Comparers;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using System.Collections.Generic;
using System.Linq;
using Model = CalsaTo.Integrations.Mvvm.ModelsAssociation.Models.Model;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Services
{
    internal class NavisworksModelsProvider : ModelsProvider
    {
        private readonly ModelComparer _modelComparer = new ModelComparer();

        public NavisworksModelsProvider(IBimApiService bimApiService)
               : base(bimApiService)
        { }

        /// <summary>
        /// Navisworks processes combined models as a list of hierarchical root items.
        /// Therefore mappings should be processed differently if their source is combined model.
        /// </summary>        
        /// <returns>Returns associated host application model</returns>
        public override IList<Model> GetModels(bool includeHidden)
        {
            var document = Autodesk.Navisworks.Api.Application.MainDocument;

            // With no open document, or one that has been cleared, an empty list is returned
            // rather than null.
            if (document == null || document.IsClear)
            {
                return new List<Model>();
            }

            var models = Autodesk.Navisworks.Api.Application.MainDocument.Models.AsEnumerable();

            return GetModels(models, includeHidden);
        }

        private List<Model> GetModels(IEnumerable<Autodesk.Navisworks.Api.Model> models, bool includeHidden)
        {
            var modelMappings = new List<Model>();
            
            foreach (var model in models)
            {
                modelMappings.AddRange(GetModels(model, includeHidden));
            }
             
            // Distinct keeps the first occurrence of each model that ModelComparer treats as
            // equal, in document model order.
            return modelMappings.Distinct(_modelComparer).ToList();
        }

        private List<Model> GetModels(Autodesk.Navisworks.Api.Model model, bool includeHidden)
        {
            var result = new List<Model>();

            // A root with children A (has a model) and B (no model) is reported itself, using the
            // model's Guid. If every child has a model, or there are no children, the else branch
            // runs instead.
            if (model.RootItem.HasModel && model.RootItem.Children.Any(i => !i.HasModel))
            {
                if (model.RootItem.IsHidden && !includeHidden)
                {
                    return result;
                }

                result.Add(new Model { FileName = model.RootItem.DisplayName, Guid = model.Guid });
            }
            else
            {
                // In this branch the root's own hidden flag is not checked here. Each child
                // decides for itself in GetModelsFromItems.
                foreach (var item in model.RootItem.Children.Where(i => i.HasModel))
                {
                    result.AddRange(GetModelsFromItems(item, includeHidden));
                }
            }

            return result;
        }

        /// <summary>
        /// Items could be combined models.
        /// </summary>
        private List<Model> GetModelsFromItems(ModelItem item, bool includeHidden)
        {
            var result = new List<Model>();

            if (item.HasModel && item.Children.Any(i => !i.HasModel))
            {
                if (!includeHidden)
                {
                    // A leaf item is dropped if it or any item above it is hidden.
                    if (item.IsHidden || IsAnyParentHidden(item))
                    {
                        return result;
                    }
                }

                // Nested models use the item's InstanceGuid, while a root model uses the Model's
                // Guid.
                result.Add(new Model { FileName = item.DisplayName, Guid = item.InstanceGuid });
            }
            else
            {
                // A hidden container item prunes its whole subtree. A visible one passes the check
                // down to its model-bearing children.
                if (item.IsHidden && !includeHidden)
                {
                    return result;
                }

                foreach (var child in item.Children.Where(i => i.HasModel))
                {
                    result.AddRange(GetModelsFromItems(child, includeHidden));
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up the Parent chain and stops at the first hidden ancestor. For item → P (visible)
        /// → R (hidden, no parent), P fails, then R is checked and true is returned. An item with
        /// no parent returns its own IsHidden.
        /// </summary>
        private bool IsAnyParentHidden(ModelItem item)
        {
            var parent = item.Parent;

            if (parent != null)
            {
                return parent.IsHidden || IsAnyParentHidden(parent);
            }
            else
            {
                return item.IsHidden;
            }
        }
    }
}
