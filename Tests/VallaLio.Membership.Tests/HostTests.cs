/*
 * HostTests starts the built host executable under Mono, waits for its listening line on standard
 * output, calls the user management and user access services over BasicHttpBinding, and kills the
 * process in Dispose. xUnit builds a new instance for each test, so each test gets its own host
 * process. WcfInstanceLifetimeTests hosts a per-call probe service in this process and checks that
 * the lifetime manager gives out one value per WCF instance context and disposes it once that
 * context closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserAccess;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace VallaLio.Membership.Tests
{
    /// <summary>
    /// Starts the host program as the README does and calls it over WCF.
    /// </summary>
    public class HostTests : IDisposable
    {
        /// <summary>
        /// Base address of the host; Channel appends each service name.
        /// </summary>
        const string Address = "http://127.0.0.1:8731/Membership/";
        readonly Process host;

        public HostTests()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory until it reaches the folder that holds the
            // solution file.
            while (!File.Exists(Path.Combine(root, "VallaLio.Membership.slnx")))
                root = Path.GetDirectoryName(root);
            var exe = Path.Combine(root, "src", "VallaLio.Business.Membership.Host", "bin", "Debug", "net48", "VallaLio.Business.Membership.Host.exe");
            host = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            // The first output line must start with "Listening at", and the line itself is passed
            // as the failure message.
            var line = host.StandardOutput.ReadLine();
            Assert.True(line != null && line.StartsWith("Listening at"), line);
            // The second startup line is read and discarded.
            host.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            host.Kill();
            // Waiting for exit makes sure the process has ended before another test starts a host
            // on the same address.
            host.WaitForExit();
        }

        static T Channel<T>(string name)
        {
            // Each call builds a new factory and channel for the named service.
            return new ChannelFactory<T>(new BasicHttpBinding(), Address + name).CreateChannel();
        }

        [Fact]
        public void ServesManagementAndLoginOverWcf()
        {
            var management = Channel<IUserManagementApplicationService>("UserManagement");
            Assert.True(management.ExistsApplication("VallaLio.Business.Membership"));
            // The served uid types must match the local code table in order.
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
            // The last attribute is the password. It is changed in place and then sent to login.
            user.AuthAttribute.Last().Value = "wrong";
            // The error code and Spanish message arrive as the fault's code name and message.
            var fault = Assert.ThrowsAny<FaultException>(() => access.LoginUser("Host.App", user.AuthAttribute));
            Assert.Equal("InvalidPassword", fault.Code.Name);
            Assert.Equal("El password no es válido.", fault.Message);

            // A second add of the same login returns a typed fault whose detail carries the
            // business rules report.
            var duplicate = Assert.Throws<FaultException<BusinessRulesFaultDetail>>(() => management.AddUser(user));
            Assert.Contains(duplicate.Detail.Report, item => item.Code == "DuplicateLogin");

            var refused = Assert.ThrowsAny<FaultException>(() => management.AddRole(new RoleDto { Code = "Host.Role", Name = "Role", AppCode = "Nope.App" }));
            Assert.Equal("InvalidApplication", refused.Code.Name);

            // The older contract in the parent namespace must still declare GetUserByMember.
            var older = ContractDescription.GetContract(typeof(VallaLio.Business.Membership.Service.IUserManagementApplicationService));
            Assert.Contains(older.Operations, o => o.Name == "GetUserByMember");
        }
    }

    /// <summary>
    /// WcfInstanceLifeTimeManager keeps one value per WCF instance and disposes it when the instance closes.
    /// </summary>
    public class WcfInstanceLifetimeTests
    {
        public class Probe : IDisposable
        {
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
            }
        }

        [ServiceContract]
        public interface IProbeService
        {
            [OperationContract]
            bool SameProbeWithinTheCall();
        }

        /// <summary>
        /// Static so that the service instances WCF creates share this container and map with the
        /// test.
        /// </summary>
        static readonly IUnityContainer Container = new UnityContainer();
        /// <summary>
        /// Records the probe each instance context received, keyed by that context.
        /// </summary>
        static readonly System.Collections.Concurrent.ConcurrentDictionary<InstanceContext, Probe> Probes = new System.Collections.Concurrent.ConcurrentDictionary<InstanceContext, Probe>();

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
        public class ProbeService : IProbeService
        {
            public bool SameProbeWithinTheCall()
            {
                // Resolves once and records the result for this instance context; a second resolve
                // within the same call must give back the same object.
                var probe = Probes[OperationContext.Current.InstanceContext] = Container.Resolve<Probe>();
                return ReferenceEquals(probe, Container.Resolve<Probe>());
            }
        }

        [Fact]
        public void OneValuePerInstanceDisposedWhenTheInstanceCloses()
        {
            // The manager type is loaded by name, and true allows a non-public constructor.
            var manager = (ITypeLifetimeManager)Activator.CreateInstance(
                Type.GetType("VallaLio.Seed.Dependency.Unity.WcfInstanceLifeTimeManager, VallaLio.Seed.Dependency.Unity"), true);
            Container.RegisterType<Probe>(manager);
            var host = new ServiceHost(typeof(ProbeService));
            host.AddServiceEndpoint(typeof(IProbeService), new BasicHttpBinding(), "http://127.0.0.1:8739/Probe");
            host.Open();
            try
            {
                var channel = new ChannelFactory<IProbeService>(new BasicHttpBinding(), "http://127.0.0.1:8739/Probe").CreateChannel();
                Assert.True(channel.SameProbeWithinTheCall());
                // Under PerCall each call gets its own instance context, so two calls should leave
                // two distinct probes.
                Assert.True(channel.SameProbeWithinTheCall());
            }
            finally
            {
                host.Close();
            }

            Assert.Equal(2, Probes.Values.Distinct().Count());
            // Mono leaves a per-call instance open after the call, so the test closes it.
            foreach (var instance in Probes.Keys)
                instance.Close();
            // Closing each instance context must dispose the probe the manager gave it.
            Assert.All(Probes.Values, probe => Assert.True(probe.Disposed));
        }
    }
}
