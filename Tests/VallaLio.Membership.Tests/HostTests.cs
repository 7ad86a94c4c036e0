using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserAccess;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Xunit;

namespace VallaLio.Membership.Tests
{
    /// <summary>
    /// Starts the host program as the README does and calls it over WCF.
    /// </summary>
    public class HostTests : IDisposable
    {
        const string Address = "http://127.0.0.1:8731/Membership/";
        readonly Process host;

        public HostTests()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "VallaLio.Membership.slnx")))
                root = Path.GetDirectoryName(root);
            var exe = Path.Combine(root, "016_VallaLioBusinessMembershipHost", "src", "bin", "Debug", "net48", "VallaLio.Business.Membership.Host.exe");
            host = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            var line = host.StandardOutput.ReadLine();
            Assert.True(line != null && line.StartsWith("Listening at"), line);
            host.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            host.Kill();
            host.WaitForExit();
        }

        static T Channel<T>(string name)
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), Address + name).CreateChannel();
        }

        [Fact]
        public void ServesManagementAndLoginOverWcf()
        {
            var management = Channel<IUserManagementApplicationService>("UserManagement");
            Assert.True(management.ExistsApplication("VallaLio.Business.Membership"));
            Assert.Equal(CodeConst.UidType.Values().Select(v => v.Code), management.QueryUidType().Select(t => t.Code));

            management.AddApplication("Host.App", "Host", null);
            var user = new UserDto { AppCode = "Host.App", UserName = "hostuser", FirstName = "Ana", LastName = "Diaz", Email = "ana@host.test", UidCode = "Dni", UidSerie = "H-1" };
            user.AuthAttribute = new[]
            {
                new AuthAttributeDto { AuthMethodCode = "LoginPassword", AttributeCode = "UserName", Value = "hostuser" },
                new AuthAttributeDto { AuthMethodCode = "LoginPassword", AttributeCode = "Password", Value = "secret" }
            };
            Assert.Equal("hostuser", management.AddUser(user).UserName);

            var access = Channel<IUserAccessApplicationService>("UserAccess");
            user.AuthAttribute.Last().Value = "wrong";
            var fault = Assert.ThrowsAny<FaultException>(() => access.LoginUser("Host.App", user.AuthAttribute));
            Assert.Equal("InvalidPassword", fault.Code.Name);
            Assert.Equal("El password no es válido.", fault.Message);

            var duplicate = Assert.Throws<FaultException<BusinessRulesFaultDetail>>(() => management.AddUser(user));
            Assert.Contains(duplicate.Detail.Report, item => item.Code == "DuplicateLogin");
        }
    }
}
