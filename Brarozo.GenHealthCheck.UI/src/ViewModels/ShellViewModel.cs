/*
 * Exports the shell as a single shared IShell. All of its behaviour comes from ShellViewModelBase.
 */
namespace Brarozo.GenHealthCheck.UI.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Windows;

    using Brarozo.GenHealthCheck.UI.Framework;

    [Export(typeof(IShell))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShellViewModel : ShellViewModelBase
    {
    }
}
