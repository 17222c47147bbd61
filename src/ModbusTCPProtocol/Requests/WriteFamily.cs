using ArchitectureLayer.Architecture;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
	/// <summary>
	/// This class represents a request sent to modbus's frame. It creates a Write Family frame and decodes the Write Family response frame.
	/// </summary>
	internal class WriteFamily : WriteFamilyFunction
	{
		private const string REQUEST_ID = "WRITE_FAMILY";

		public WriteFamily(IKernel kernel, ModbusTCPProtocol protocol)
			: base(REQUEST_ID, kernel, protocol)
		{
		}

		/// <summary>
		/// Apart from REQUEST_ID, this value is the only thing that sets this request apart from
		/// other WriteFamilyFunction requests.
		/// </summary>
		protected override FamilyFunction GetRequestType ()
		{
			return FamilyFunction.Family;
		}
	}
}
