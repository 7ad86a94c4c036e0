using System;
using VallaLio.Seed.Dependency.Unity;
using VallaLio.Seed.ExceptionHandling;
using Xunit;

namespace VallaLio.Membership.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void ContainerRefusesAnUnregisteredType()
        {
            var container = new UnityDiContainer(new Unity.UnityContainer());
            var ex = Assert.Throws<AppException>(() => container.Resolve<IDisposable>());
            Assert.Equal("ConfigurationNotExists", ex.Code);
        }
    }
}
