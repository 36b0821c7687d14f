/*
 * Lists known internet applications, each with a name and a port number, for use with router
 * settings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class MyRouterSettings
{
    public List<InternetApplication> KnownPorts { get; set; }

    public class InternetApplication
    {
        public string Name { get; set; }

        public long Port { get; set; }
    }
}
