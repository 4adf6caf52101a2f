// Stand-in for the application server: hosts KNmLiqrdWCF over net.tcp under Mono, for running and
// testing the library here. Usage: mono KNmLiqrdWCF.exe PORT
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmLiqrdBD.ServiceReference;

namespace KNmLiqrdWCF
{
    /// <summary>
    /// Mono adds an operation's known types only for async operations, so this adds object[] for
    /// the object parameters and results of the contract.
    /// </summary>
    class SerializadorArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, String name, String ns, IList<Type> knownTypes)
        {
            List<Type> tipos = new List<Type>(knownTypes);
            tipos.Add(typeof(object[]));
            return base.CreateSerializer(type, name, ns, tipos);
        }
    }

    /// <summary>
    /// Mono's own fault has no RelatesTo header on a duplex session, so the client would wait for
    /// its time-out. This writes the fault with the error's text and the request's MessageId.
    /// </summary>
    class ManejadorErrores : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            MessageFault falla = MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message));
            fault = Message.CreateMessage(version, falla, null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            String direccion = "net.tcp://localhost:" + args[0] + "/KNmLiqrdWCF";
            ServiceHost host = new ServiceHost(typeof(KNmLiqrdWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmLiqrdWCF), new NetTcpBinding(SecurityMode.None), direccion);
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorArreglos(operacion));
            }
            host.Description.Behaviors.Add(new ManejadorErrores());
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
