/*
 * Base of every request: keeps its id, the kernel used for schema paths and the owning protocol
 * used for connection lookups. It declares encode and decode for both the native Modbus frame and
 * the PS3 XML string.
 */
using ArchitectureLayer.Architecture;

namespace RENLAVO.ModbusTCPProtocol
{
	public abstract class SimpleRequestFoMB
	{
		protected IKernel kernel;
		protected ModbusTCPProtocol mbProtocol;

		protected SimpleRequestFoMB(string requestId, IKernel kernel, ModbusTCPProtocol owner)
		{
			RequestId = requestId;
			this.kernel = kernel;
			mbProtocol = owner;
		}

		public string RequestId { get; private set; }

		public abstract byte[] EncodeInNativeFormat(params object[] arguments);

		public abstract object[] DecodeNativeFormat(byte[] response);

		public abstract string EncodeInPS3Format(object[] arguments);

		public abstract object[] DecodeFromPS3Format(string response);
	}
}
