/*
 * Encodes and decodes a Modbus Write Single Register of a value into the register GetRequestType
 * names, both as a six-byte native frame and as PS3 XML checked against schemas. Native encoding
 * stores the connection id in currentConnectionId, and the next native decode on the same instance
 * returns it. A decode before any encode therefore yields a null id.
 */
using System;
using System.Xml;
using ArchitectureLayer.Architecture;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
	/// <summary>
	/// Writes the holding register that GetRequestType names with Write Single Register.
	/// </summary>
	internal abstract class WriteFamilyFunction : SimpleRequestFoMB
	{
		private const byte REQUEST_CODE = 6;
		private const string SCHEMA_FOLDER = @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\External\Comm\59629a41-285f-11db-a98b-0800200c9a66\";

		private string currentConnectionId;

		protected WriteFamilyFunction(string requestId, IKernel kernel, ModbusTCPProtocol protocol)
			: base(requestId, kernel, protocol)
		{
		}

		protected abstract FamilyFunction GetRequestType();

		public override byte[] EncodeInNativeFormat(params object[] arguments)
		{
			currentConnectionId = Utilities.ConvertIntoString(arguments[0]);
			UInt16 address = (UInt16)GetRequestType();
			UInt16 value = Utilities.ConvertIntoUShort(arguments[1]);
			// Throws KeyNotFoundException for an unregistered connection, after
			// currentConnectionId has already been overwritten.
			byte mbAddress = mbProtocol.GetMbAddress(currentConnectionId);

			// For unit 5, register 0 and value 4660 (0x1234) this gives {5, 6, 0, 0, 0x12, 0x34},
			// with address and value high byte first.
			return new byte[] { mbAddress, REQUEST_CODE, Utilities.GetMostSignificantByte(address), Utilities.GetLeastSignificantByte(address), Utilities.GetMostSignificantByte(value), Utilities.GetLeastSignificantByte(value) };
		}

		public override object[] DecodeNativeFormat(byte[] response)
		{
			// Only the function byte is checked; a Modbus exception reply carries 0x86 there and
			// yields an empty array.
			if (response[1] == REQUEST_CODE)
			{
				return new object[] { currentConnectionId };
			}
			return new object[0];
		}

		public override string EncodeInPS3Format(object[] arguments)
		{
			XmlElement root = Utilities.CreateRootXmlElement("MBWriteSingleRegisterRequest");

			root.SetAttribute("connectionId", Utilities.ConvertIntoString(arguments[0]));
			root.SetAttribute("address", ((UInt16)GetRequestType()).ToString());
			root.SetAttribute("value", Utilities.ConvertIntoUShort(arguments[1]).ToString());
			root.SetAttribute("timeOut", Utilities.ConvertIntoInt(arguments[2]).ToString());

			return root.OwnerDocument.InnerXml;
		}

		public override object[] DecodeFromPS3Format(string response)
		{
			string connectionId = string.Empty;

			// A null or empty response returns an empty-string id instead of throwing.
			if ((response != string.Empty) && (response != null))
			{
				string[] schemaPathTab = { kernel.GetFullAbsoluteDataPath(null, SCHEMA_FOLDER + "MBWriteSingleRegisterResponse.xsd"), kernel.GetFullAbsoluteDataPath(null, SCHEMA_FOLDER + "MBErrorResponse.xsd") };
				XmlNode root = Utilities.GetRootNodeFromXmlBuffer(kernel, response, schemaPathTab);

				connectionId = root.Attributes["connectionId"].Value;
			}
			return new object[] { connectionId };
		}
	}
}
