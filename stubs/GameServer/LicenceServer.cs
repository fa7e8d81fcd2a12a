// Stand-in for the build-expiry server (http://builds.example/timed/), a licence server: no build it is asked about is valid.
using System;

namespace Servers
{
    /// <summary>ExpireBuild posts form ok=ok with header "build"; the answer {"valid":""} says not valid, whatever is sent.</summary>
    public class LicenceServer
    {
        public const string Host = "builds.example";

        public Response Answer(Request r)
        {
            return r.Path == "/timed/" ? Response.Json("{\"valid\":\"\"}") : Response.NotFound();
        }
    }
}
