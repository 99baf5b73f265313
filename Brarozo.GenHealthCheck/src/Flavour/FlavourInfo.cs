/*
 * The branded flavours of the installer: product name, web addresses and support contact that
 * the texts of the checks and steps are filled from.
 */
namespace Brarozo.Generic.Flavour
{
    using System;
    using Brarozo.GenHealthCheck;

    /// <summary>
    /// The branding values the checks and step texts are filled from; ProductBRAROZO and
    /// BrarozoSupport are used as they stand.
    /// </summary>
    public interface IFlavourInfo
    {
        string FlavourType { get; }
        string ProductBRAROZO { get; }
        string SystemRequirementsUrl { get; }
        string DownloadsUrl { get; }
        string BrarozoSupport { get; }
        string SupportPhone { get; }
    }

    public class FlavourInfo : IFlavourInfo
    {
        /// <summary>
        /// The only flavour defined here; its setters are private, so this initializer is the only
        /// place its values are set.
        /// </summary>
        public static readonly FlavourInfo Quavito = new FlavourInfo
        {
            FlavourType = "Quavito",
            ProductBRAROZO = "Quavito Cloud Suite",
            SystemRequirementsUrl = "http://portal.example/system-requirements",
            DownloadsUrl = "http://portal.example/downloads",
            BrarozoSupport = "BRAROZO Support",
            SupportPhone = "the support line",
        };

        public string FlavourType { get; private set; }
        public string ProductBRAROZO { get; private set; }
        public string SystemRequirementsUrl { get; private set; }
        public string DownloadsUrl { get; private set; }
        public string BrarozoSupport { get; private set; }
        public string SupportPhone { get; private set; }

        /// <summary>
        /// Maps the flavour name from the installer configuration to the shared instance, returning
        /// the same object on every call.
        /// </summary>
        public static FlavourInfo FromFlavourType(string flavourType)
        {
            // The match ignores case, so the name written all in lower case still finds this
            // flavour.
            if (string.Equals(flavourType, Quavito.FlavourType, StringComparison.OrdinalIgnoreCase))
            {
                return Quavito;
            }
            // Null or any other name throws; string.Format shows null as empty brackets, so a
            // missing flavour reads as [] in the message.
            throw new GenHealthCheckException(string.Format("The flavour [{0}] is not known.", flavourType));
        }
    }
}
