// Stand-in for the ModernHttpClient package: on the phone a handler over the native HTTP stack;
// here it hands on to HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
