using System;
using Omron.Cxmw.Modules.Ppp;
using Xunit;

namespace Tests
{
    public class AgentNameTests
    {
        [Fact]
        public void GeneratorJoinsGroupAndKeyAndRefusesMissingParts()
        {
            Assert.Equal("PLC K1", PppAgentNameGenerator.GenerateAgentName("PLC", "K1"));
            Assert.Throws<ArgumentNullException>(() => PppAgentNameGenerator.GenerateAgentName(null, "K1"));
            Assert.Throws<ArgumentException>(() => PppAgentNameGenerator.GenerateAgentName("PLC", ""));
        }
    }
}
