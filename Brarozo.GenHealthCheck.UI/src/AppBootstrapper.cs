/*
 * Configures MEF composition for this Caliburn.Micro application. The base class builds the
 * container and calls these hooks. This override adds one extra assembly file to the catalog and
 * names the assemblies Caliburn.Micro searches for views and view models.
 */
namespace Brarozo.GenHealthCheck.UI
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.ComponentModel.Composition.Hosting;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck;
    using Brarozo.GenHealthCheck.UI.Framework;
    using Brarozo.GenHealthCheck.UI.Common.Framework;
    using Brarozo.IfxLite.MsgBox.Wpf;
    using System.ComponentModel.Composition.Primitives;

    /// <summary>
    /// Represents the <see cref="System.ComponentModel.Composition.ExportProvider"/> which is at the top
    /// of the entire composition container.
    /// This class is responsible for creating the various instances of the View Model, Master
    /// View Model and also any other services that are required to be part of the "graph".
    /// NOTE: The hooking of the composition provider is done in BootstrapperBase - here we simply
    /// override the various hook methods.
    /// </summary>
    public class AppBootstrapper : AppBootstrapperBase
    {
        static AppBootstrapper()
        {
        }

        /// <summary>
        /// Add the dlls which contain an interface mismatch and we want the implementations of those interfaces
        /// depending on what type of install this is
        /// </summary>
        /// <param name="catalog"></param>
        /// <param name="currentExeDir"></param>
        protected override void AddBespokeAssemblies(AggregateCatalog catalog, string currentExeDir)
        {
            // The search pattern limits the directory catalog to this one file in the exe folder.
            // If the file is missing, the catalog simply contributes no parts.
            catalog.Catalogs.Add (new DirectoryCatalog (currentExeDir, "Brarozo.GenHealthCheck.Quavito.dll"));
        }

        /// <summary>
        /// Selects all the assemblies that will be added to the container
        /// </summary>
        /// <returns>IEnumerable containing the <see cref="Assembly"/> classes</returns>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // These are this assembly and the one that defines IShell, so views and view models in
            // both can be located by naming convention.
            var assemblies = new []
				{
					Assembly.GetExecutingAssembly (),
					Assembly.GetAssembly (typeof(IShell))
				};

            return assemblies;
        }
    }
}
