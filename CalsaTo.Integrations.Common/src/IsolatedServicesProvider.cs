using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using CalsaTo.Integrations.Common.ProtobufSerialization;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Provides instances of isolated services, which are implemented in their own 'sandboxed' .net app domain.
    /// The inner services such as the Serializer need to live across the lifetime of this session
    /// (e.g. it's used to serialize arbitrary data).
    /// </summary>
    public class IsolatedServicesProvider
    {
        /// <summary>
        /// This is a remoting proxy to an object living in the sandbox domain, not a local
        /// instance.
        /// </summary>
        private readonly BimViewpointSerializer _bimViewpointSerializer;
        private readonly AppDomain _appDomain;
        private const string _appDomainNamePrefix = "Oracle Calvarix Services";

        private readonly ClientSponsor _foreverSponsor;

        public BimViewpointSerializer BimViewpointSerializer
        {
            get
            {
                return _bimViewpointSerializer;
            }
        }

        public IsolatedServicesProvider()
        {
            _appDomain = CreateDomain();
            // The sponsor renews the remote object's lease in 5-minute steps so the serializer is
            // not collected while this provider still holds it.
            _foreverSponsor = new ClientSponsor(TimeSpan.FromMinutes(5));
            _bimViewpointSerializer = CreateBimViewpointSerializer(_appDomain, _foreverSponsor);
        }

        private static AppDomain CreateDomain()
        {
            var codeBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // DisallowCodeDownload prevents this AppDomain from downloading code,
            // but does not prevent it from loading other dlls.
            var setup = new AppDomainSetup
            {
                ApplicationBase = codeBase,
                PrivateBinPath = codeBase,
                DisallowCodeDownload = true
            };

            // A new GUID per instance keeps domain names unique when several providers exist.
            var newGuid = Guid.NewGuid().ToString("N");
            // The new domain reuses the current domain's evidence, so it gets the same
            // permissions; only code download is limited.
            var appDomain = AppDomain.CreateDomain(_appDomainNamePrefix + " - " + newGuid, AppDomain.CurrentDomain.Evidence, setup);
            appDomain.AssemblyResolve += AppDomainAssemblyResolve;
            return appDomain;
        }

        // Note that we need to create the instance using strings evaluated as the parameters rather than the types themselves,
        // otherwise the framework will do the necessary reflection and assembly-binding inside the CurrentDomain.
        private static BimViewpointSerializer CreateBimViewpointSerializer(AppDomain targetAppDomain, ClientSponsor lifetimeSponsor)
        {
            var serviceAssemblyName = typeof(BimViewpointSerializer).Assembly.FullName;
            var serviceClassName = typeof(BimViewpointSerializer).FullName;

            // The object must derive from MarshalByRefObject for a proxy to come back; a
            // serializable type would be copied into this domain instead.
            var serializer = (MarshalByRefObject)targetAppDomain.CreateInstanceAndUnwrap(serviceAssemblyName, serviceClassName);
            lifetimeSponsor.Register(serializer);
            // Casting through object lets the transparent proxy be cast to the concrete type.
            return (BimViewpointSerializer)(object)serializer;
        }

        // Note that we need to manually resolve any assemblies that need to be loaded dynamically
        // into this sandboxed services AppDomain.
        private static Assembly AppDomainAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Assemblies the domain cannot find in its base folder are handed to the plugin
            // resolver; a null result lets the load fail.
            return PluginsAssemblyResolver.TryResolveAssembly(args.Name, null);
        }
    }
}
