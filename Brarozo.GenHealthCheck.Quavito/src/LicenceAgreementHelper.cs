/*
 * Supplies the licence-agreement helper as one shared MEF export, built on the shared helper base
 * and pointed at this assembly and its embedded RTF licence text.
 */
using System.ComponentModel.Composition;
using System.Reflection;

using Brarozo.GenHealthCheck.Model;
using Brarozo.GenHealthCheck.XmlSchema;

namespace Brarozo.GenHealthCheck
{
    /// <summary>
    /// Import/Exported in the DRM assembly
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ILicenceAgreementHelper))]
    internal class LicenceAgreementHelper : LicenceAgreementHelperBase, ILicenceAgreementHelper
    {
        [ImportingConstructor]
        public LicenceAgreementHelper(IXmlSchemaHelper schemaHelper)
            : base(Assembly.GetExecutingAssembly(), schemaHelper)
        {
            // The executing assembly given to the base is this one, so the manifest name refers to
            // a resource of this assembly; HasRtf tells the base that RTF text exists.
            ManifestLabelForRtf = "Brarozo.GenHealthCheck.Quavito.Resources.LicenceAgreement.v1_0.lic.txt";
            HasRtf = true;       
        }
    }
}//eof Brarozo.GenHealthCheck
