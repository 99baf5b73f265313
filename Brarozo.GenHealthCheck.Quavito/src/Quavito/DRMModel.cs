/*
 * Declares an empty DRM model that implements IDRMModel and holds no state of its own.
 */
using Brarozo.Generic.Model;

namespace Brarozo.GenHealthCheck.Quavito
{
    internal class DRMModel : IDRMModel
    {
        public DRMModel()
        {
        }
    }
}//eof Brarozo.GenHealthCheck.Quavito
