/*
 * Turns a family or function read into a ReadParameter read of exactly one register, at the
 * address GetRequestType gives.
 */
using ArchitectureLayer.Architecture;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
	/// <summary>
	/// Reads the one holding register that GetRequestType names, as ReadParameter reads.
	/// </summary>
	internal abstract class ReadFamilyFunction : ReadParameter
	{
		protected ReadFamilyFunction(string requestId, IKernel kernel, ModbusTCPProtocol protocol)
			: base(requestId, kernel, protocol)
		{
		}

		protected abstract FamilyFunction GetRequestType();

		public override byte[] EncodeInNativeFormat(params object[] arguments)
		{
			return base.EncodeInNativeFormat(arguments[0], GetRequestType(), 1);
		}

		public override string EncodeInPS3Format(object[] arguments)
		{
			// Callers pass {connectionId, timeOut}; the register address and a quantity of 1 are
			// slotted in before the timeout.
			return base.EncodeInPS3Format(new object[] { arguments[0], GetRequestType(), 1, arguments[1] });
		}
	}
}
