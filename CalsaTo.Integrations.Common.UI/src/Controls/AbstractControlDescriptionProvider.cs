using System;
using System.ComponentModel;

namespace CalsaTo.Integrations.Common.UI.Controls
{
    /// <summary>
    /// Lets the forms designer show an abstract control by describing it as its concrete base type.
    /// </summary>
    public class AbstractControlDescriptionProvider<TAbstract, TBase> : TypeDescriptionProvider
    {
        public AbstractControlDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(TAbstract)))
        {
        }

        public override Type GetReflectionType(Type objectType, object instance)
        {
            return objectType == typeof(TAbstract) ? typeof(TBase) : base.GetReflectionType(objectType, instance);
        }

        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            return base.CreateInstance(provider, objectType == typeof(TAbstract) ? typeof(TBase) : objectType, argTypes, args);
        }
    }
}
