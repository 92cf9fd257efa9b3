using System;
using DE.Model;
using DE.Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace DE.Tests
{
    public class ZzExperiment
    {
        private readonly ITestOutputHelper output;
        public ZzExperiment(ITestOutputHelper o) { output = o; WpfStandIn.Install(); }
        [Fact]
        public void Touch()
        {
            try { output.WriteLine(MainDataProxy.Instance.VersionInfo); }
            catch (Exception e) { output.WriteLine(e.ToString()); throw; }
        }
    }
}
