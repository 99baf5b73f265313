/*
 * Gives the shared install-directory info the DRM interface, passing the folder and its
 * registry-origin flag straight to the base.
 */
using Brarozo.Generic.Model;

namespace Brarozo.GenHealthCheck.Quavito
{
    public class DRMInstallDirectoryInfo : BrarozoInstallDirectoryInfo, IDRMInstallDirectoryInfo
    {
        public DRMInstallDirectoryInfo(string dir, bool isFromRegistry)
            : base(dir, isFromRegistry)
        {
        }
    }
}//eof Brarozo.GenHealthCheck.Quavito
