using RentaRel.BusinessPlatform.Workflow.Services.NLB.Exceptions;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    public static class ExternalAddress
    {
        private const string tcp = "tcp://";

        public static string GetTcpBindAddress(int a_port)
        {
            if (a_port <= 0)
                throw new InvalidNLBPortException(WorkflowServices.NieprawidlowyPortUslugi, a_port);

            return tcp + "*" + ":" + a_port;
        }

        /// <summary>
        /// A null or empty address throws first. Port zero is accepted here, and only negative
        /// ports throw.
        /// </summary>
        public static string GetTcpConnectAddress(string a_address, int a_port)
        {
            if (string.IsNullOrEmpty(a_address))
                throw new InvalidNLBAddressException(WorkflowServices.NieprawidlowyAdresUslugi, a_address);

            if (a_port < 0)
                throw new InvalidNLBPortException(WorkflowServices.NieprawidlowyPortUslugi, a_port);

            return tcp + a_address + ":" + a_port;
        }
    }
}
