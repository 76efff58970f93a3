// Stand-in for the signature engine server: the screen only hands it on.
using Pegasus.Client.Core.Messaging;

namespace Pegasus.Stubs.Servers
{
    public class SignatureEngineStandIn : ISignatureEngineClient
    {
    }
}
