/*
 * Composes the framework and Quavito assemblies as the program does, with the command line the
 * test names, and points Caliburn's IoC at the container. The default web proxy is pointed at a
 * listener on 127.0.0.1 that answers every request with 200, so the Cloud Suite check passes
 * without a network; Walk moves through the sequence as a user would.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Caliburn.Micro;
using Xunit;

using Brarozo.GenHealthCheck;
using Brarozo.GenHealthCheck.InstallInfo;
using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.Sequence;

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
            IoC.BuildUp = instance => container.SatisfyImportsOnce(instance);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Proxy.Value);
            return container;
        }

        /// <summary>Composes with the arguments and loads the models: the sequence stands at its first step.</summary>
        public static IMasterModel Load(params string[] args)
        {
            var master = Compose(args).GetExportedValue<IMasterModel>();
            master.LoadModels();
            return master;
        }

        /// <summary>
        /// Presses Next until the step with the key is current, agreeing to the licence and the OS
        /// warning and entering valid customer details and install folder on the way.
        /// </summary>
        public static void Walk(IMasterModel master, string stepKey)
        {
            var sequence = master.SequenceModel.Sequence;
            for (int i = 0; sequence.CurrentStep.Key != stepKey; i++)
            {
                Assert.True(i < 20, "The sequence never reached " + stepKey);
                var step = sequence.CurrentStep;
                (step as IStep_LicenceAgreement)?.Let(s => s.HasAgreedLicence = true);
                (step as IStep_OperatingSystemValidation)?.Let(s => s.HasAgreedOperatingSystemWarning = true);
                (step as IStep_NewInstallDirectory)?.Let(s => s.HasValidSettings = true);
                if (step is IStep_CustomerDetails details)
                {
                    master.HealthModel.ActiveInstall.UserConfigFile.CompanyName = "Test Company";
                    master.HealthModel.ActiveInstall.UserConfigFile.CustomerReference = "1234-56";
                    details.HasValidCustomerDetails = true;
                }
                sequence.GoNext();
                Assert.False(ReferenceEquals(step, sequence.CurrentStep), "Next did not move on from " + step.Key);
            }
        }

        static void Let<T>(this T item, System.Action<T> action)
        {
            action(item);
        }

        /// <summary>A proxy that answers every request with 200 OK.</summary>
        static readonly System.Lazy<int> Proxy = new System.Lazy<int>(() =>
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        stream.Read(new byte[8192], 0, 8192);
                        var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        });
    }
}
