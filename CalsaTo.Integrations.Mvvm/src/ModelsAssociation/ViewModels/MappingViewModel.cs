/*
 * View model for one row that pairs a Navisworks model, given by its id and name, with a chosen
 * Calvarix stack. Setting CalvarixStackViewModel keeps the stacks' selection flags and this row's
 * MappingStatus in step. The previous stack is deselected. Null or the shared Default sentinel is
 * stored as Default and marks the row Unmatched. Any other stack gets a back-reference to this
 * row, is marked selected, and makes the row Confirmed.
 */
using System;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.ViewModels
{
    public class MappingViewModel : BindableBase
    {
        private MappingStackViewModel _calvarixStackViewModel;
        private Guid _navisworksModelId;
        private string _navisworksModelName;
        private MappingStatus _mappingStatus;

        public MappingStackViewModel CalvarixStackViewModel
        {
            get => _calvarixStackViewModel;
            set
            {
                // Runs even when the same stack is assigned again; that stack is then reselected
                // below.
                if (_calvarixStackViewModel is not null)
                {
                    _calvarixStackViewModel.IsSelected = false;
                }

                if (value is null || Equals(value, MappingStackViewModel.Default))
                {
                    // Null is normalized to Default, so after the first assignment the getter
                    // never returns null.
                    SetProperty(ref _calvarixStackViewModel, MappingStackViewModel.Default);
                    this.MappingStatus = MappingStatus.Unmatched;
                }
                else
                {
                    SetProperty(ref _calvarixStackViewModel, value);
                    // Gives the stack a link back to the row that now owns it.
                    _calvarixStackViewModel.Model = this;
                    this.MappingStatus = MappingStatus.Confirmed;
                }

                // Default is never flagged as selected, so the shared sentinel's IsSelected is not
                // changed by any row.
                if (_calvarixStackViewModel is not null && !Equals(_calvarixStackViewModel, MappingStackViewModel.Default))
                {
                    _calvarixStackViewModel.IsSelected = true;
                }
            }
        }

        public Guid NavisworksModelId
        {
            get => _navisworksModelId;
            set => SetProperty(ref _navisworksModelId, value);
        }

        public string NavisworksModelName
        {
            get => _navisworksModelName;
            set => SetProperty(ref _navisworksModelName, value);
        }

        public MappingStatus MappingStatus
        {
            get => _mappingStatus;
            set => SetProperty(ref _mappingStatus, value);
        }
    }
}
