/*
 * Casts a user config file to the DRM config interface using as, so a non-DRM file gives null.
 */
namespace Brarozo.GenHealthCheck.Quavito
{
    public static class QuavitoExtensions
    {
        public static IDRMUserConfigFile ToDRMConfigFile(this IPIHCUserConfigFile ucf)
        {
            return ucf as IDRMUserConfigFile;
        }

    }//eof QuavitoExtensions
}//eof Brarozo.GenHealthCheck.Quavito
