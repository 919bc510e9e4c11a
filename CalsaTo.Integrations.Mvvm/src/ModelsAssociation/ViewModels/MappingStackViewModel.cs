/*
 * Wraps a mapping stack model for binding in a selectable list, with a shared placeholder entry.
 * Equality and hashing use only the model's id, so display name, selection and Model are ignored
 * when matching.
 */
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.ViewModels
{
    public class MappingStackViewModel : BindableBase
    {
        private bool            _isSelected;

        private static MappingStackViewModel _default;
        /// <summary>
        /// Created on first access and reused afterwards; its null id makes it equal to any
        /// instance whose id is also null.
        /// </summary>
        public static MappingStackViewModel Default => _default ?? (_default= new MappingStackViewModel(null, "Select model"));

        public MappingStackViewModel(string id, string displayName)
        {
            MappingStack = new MappingStackModel
            {
                Id          = id,
                DisplayName = displayName
            };
        }

        public MappingStackModel MappingStack { get; }
        public MappingViewModel Model { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            // SetProperty raises change notification only when the value actually changes.
            set => this.SetProperty(ref this._isSelected, value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MappingStackViewModel);
        }

        protected bool Equals(MappingStackViewModel other)
        {
            return other != null && MappingStack.Id == other.MappingStack.Id;
        }

        public override int GetHashCode()
        {
            // A null id hashes to 0, consistent with Equals treating two null ids as equal.
            return MappingStack.Id?.GetHashCode() ?? 0;
        }
    }
}
