/*
 * A read-family request whose only difference from its base is reporting FamilyFunction.Function
 * as its request type.
 */
using ArchitectureLayer.Architecture;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
	internal class ReadFunction : ReadFamilyFunction
	{
		public const string ID = "READ_FUNCTION";

		public ReadFunction(IKernel kernel, ModbusTCPProtocol protocol)
			:base(ID, kernel, protocol)
		{
		}

		protected override FamilyFunction GetRequestType ()
		{
			return FamilyFunction.Function;
		}
	}
}
