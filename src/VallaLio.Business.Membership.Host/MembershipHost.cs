using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using VallaLio.Business.Membership.Service.UserAccess;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.ExceptionHandling;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Business.Membership.Host
{
    /// <summary>
    /// Hosts both services over BasicHttpBinding at the addresses of the appSettings; each service
    /// instance comes from the root container, so Unity injects its data context.
    /// </summary>
    public static class MembershipHost
    {
        public static List<ServiceHost> Open()
        {
            return new List<ServiceHost>
            {
                Open<IUserAccessApplicationService>(typeof(UserAccessApplicationService), ConfigurationManager.AppSettings["UserAccessAddress"]),
                Open<IUserManagementApplicationService>(typeof(UserManagementApplicationService), ConfigurationManager.AppSettings["UserManagementAddress"])
            };
        }

        static ServiceHost Open<TContract>(Type serviceType, string address)
        {
            var host = new ServiceHost(serviceType);
            // BasicHttpBinding has no session: one instance, and so one unit of work, per call.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
            host.AddServiceEndpoint(typeof(TContract), new BasicHttpBinding(), address);
            host.Description.Behaviors.Add(new ContainerBehavior<TContract>());
            host.Open();
            return host;
        }

        class ContainerBehavior<TContract> : IServiceBehavior, IInstanceProvider, IErrorHandler
        {
            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (var dispatcher in serviceHostBase.ChannelDispatchers.OfType<ChannelDispatcher>())
                {
                    dispatcher.ErrorHandlers.Add(this);
                    foreach (var endpoint in dispatcher.Endpoints)
                        endpoint.DispatchRuntime.InstanceProvider = this;
                }
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }

            public object GetInstance(InstanceContext instanceContext, Message message)
            {
                return DiContainerFactory.RootContainer.Resolve<TContract>();
            }

            public object GetInstance(InstanceContext instanceContext)
            {
                return GetInstance(instanceContext, null);
            }

            public void ReleaseInstance(InstanceContext instanceContext, object instance)
            {
            }

            /// <summary>
            /// A coded refusal (any AppException) reaches the client as a fault with its code and its message as
            /// the reason; a broken business rule is coded by its first rule and, where the operation declares
            /// it, carries every message and code as its detail.
            /// </summary>
            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                var refusal = error as AppException;
                if (refusal == null)
                    return;

                // The detail goes only where the operation declares it; a client cannot read an undeclared one.
                var rules = error as BusinessRulesException;
                var reason = new FaultReason(refusal.Message);
                var code = new FaultCode(refusal.Code ?? error.GetType().Name);
                var faultException = rules != null && Declares(OperationContext.Current.IncomingMessageHeaders.Action)
                    ? new FaultException<BusinessRulesFaultDetail>(new BusinessRulesFaultDetail { Report = rules.Report.ToList() }, reason, code)
                    : new FaultException(reason, code);
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
            }

            static bool Declares(string action)
            {
                return OperationContext.Current.Host.Description.Endpoints
                    .SelectMany(endpoint => endpoint.Contract.Operations)
                    .Where(operation => operation.Messages[0].Action == action)
                    .Any(operation => operation.Faults.Any(faultDescription => faultDescription.DetailType == typeof(BusinessRulesFaultDetail)));
            }

            public bool HandleError(Exception error)
            {
                return error is AppException;
            }
        }
    }
}
