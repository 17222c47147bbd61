namespace RENLAVO.ModbusTCPProtocol.Requests
{
	/// <summary>
	/// The holding-register addresses where a device keeps its family and its function code.
	/// </summary>
	internal enum FamilyFunction : ushort
	{
		/// <summary>
		/// Each value is cast straight to the register address that is sent.
		/// </summary>
		Family = 0,
		Function = 1
	}
}
