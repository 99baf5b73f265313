/*
 * Composes the framework and Quavito assemblies as the program does, with the command line the
 * test names, and points Caliburn's IoC at the container.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;

using Caliburn.Micro;
using Xunit;

using Brarozo.GenHealthCheck;
using Brarozo.GenHealthCheck.InstallInfo;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarozo.GenHealthCheck.Tests
{
    public static class Composition
    {
        /// <summary>The Quavito configuration the program ships.</summary>
        public static readonly string ShippedConfig = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "pihc_config.xml");

        public static CompositionContainer Compose(params string[] args)
        {
            string cmdLineContract = AttributedModelServices.GetContractName(typeof(ICmdLineProvider));
            var catalog = new AggregateCatalog(
                new FilteredCatalog(new AssemblyCatalog(typeof(ICmdLineProvider).Assembly),
                                    part => part.ExportDefinitions.All(e => e.ContractName != cmdLineContract)),
                new AssemblyCatalog(typeof(DRMInstallInfoReader).Assembly));
            var container = new CompositionContainer(catalog);
            var batch = new CompositionBatch();
            batch.AddExportedValue<ICmdLineProvider>(new CmdLineProvider(args));
            container.Compose(batch);
            IoC.GetInstance = (type, key) => container.GetExportedValue<object>(key ?? AttributedModelServices.GetContractName(type));
            return container;
        }
    }
}
