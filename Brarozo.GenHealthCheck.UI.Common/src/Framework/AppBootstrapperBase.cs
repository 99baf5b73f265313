/*
 * The Caliburn.Micro bootstrapper over a MEF container: the catalog holds the assemblies the
 * program selects, the framework and the program's bespoke assemblies, and IoC resolves from it.
 */
namespace Brarozo.GenHealthCheck.UI.Common.Framework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using System.Windows;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck.Model;
    using Brarozo.GenHealthCheck.UI.Framework;

    /// <summary>
    /// Each program subclasses this and adds its own assemblies through AddBespokeAssemblies;
    /// everything the window resolves through IoC comes from the one container built in Configure.
    /// </summary>
    public abstract class AppBootstrapperBase : BootstrapperBase
    {
        private CompositionContainer _container;

        protected AppBootstrapperBase()
        {
            // Initialize makes Caliburn run Configure and hook application startup, so the
            // container exists before OnStartup asks it for anything.
            this.Initialize();
        }

        protected abstract void AddBespokeAssemblies(AggregateCatalog catalog, string currentExeDir);

        protected override void Configure()
        {
            // The catalog starts from Caliburn's selected assemblies, then adds the assembly
            // holding IMasterModel, then the subclass's own, with the executable's folder passed
            // in for locating files.
            var catalog = new AggregateCatalog(this.SelectAssemblies().Select(a => new AssemblyCatalog(a)));
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(IMasterModel).Assembly));
            this.AddBespokeAssemblies(catalog, AppDomain.CurrentDomain.BaseDirectory);
            this._container = new CompositionContainer(catalog);

            // The event aggregator comes from the framework; the window manager is Caliburn's own.
            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            this._container.Compose(batch);
        }

        protected override object GetInstance(Type service, string key)
        {
            // With no key the contract name comes from the type, so IoC.Get<IMasterModel>() asks
            // for IMasterModel's contract; a non-empty key is used as the contract name itself.
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
            var exports = this._container.GetExportedValues<object>(contract);
            if (exports.Any())
            {
                // When several parts export the contract, only the first is returned; none at all
                // throws with the contract name in the message.
                return exports.First();
            }
            throw new GenHealthCheckException(string.Format("Could not locate any instances of contract {0}.", contract));
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            // Unlike GetInstance this returns an empty sequence instead of throwing when nothing
            // is exported.
            return this._container.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
        }

        protected override void BuildUp(object instance)
        {
            // Fills the Import members of an object created outside the container.
            this._container.SatisfyImportsOnce(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // The flag is set before the root view is shown, so models already see UI mode while
            // the shell and master view are being built.
            IoC.Get<IGenHealthCheckModel>().IsInUIMode = true;
            this.DisplayRootViewFor<IShell>();
        }
    }
}
