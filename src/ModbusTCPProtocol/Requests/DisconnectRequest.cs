/*
 * Ends a Modbus TCP connection identified by a connection id. The native path sends no frame:
 * EncodeInNativeFormat drops the id from the protocol and signals the disconnection at once,
 * returning null, and DecodeNativeFormat only echoes the id stored during encoding. The XML path
 * writes an MBDisconnectRequest and removes the id only after a non-empty response has been
 * decoded.
 */
using ArchitectureLayer.Architecture;
using System.Xml;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
	internal class DisconnectRequest : SimpleRequestFoMB
	{
		private const string REQUEST_ID = "Disconnect";

		private string currentConnectionId;

		/// <summary>
		/// Takes the owner before the kernel, the reverse of the order passed to the base
		/// constructor.
		/// </summary>
		public DisconnectRequest(ModbusTCPProtocol owner, IKernel kernel)
			:base(REQUEST_ID, kernel, owner)
		{
			currentConnectionId = "";
		}

		public override byte[] EncodeInNativeFormat(params object[] arguments)
		{
			currentConnectionId = Utilities.ConvertIntoString (arguments[0]);
			// The id is removed before any reply exists, so the native path cannot fail after this
			// point.
			mbProtocol.RemoveConnectionId(currentConnectionId);
			mbProtocol.OnDisconnectedWhenEncapsulated();

			return null;
		}


		public override object[] DecodeNativeFormat(byte[] response)
		{
			// Ignores the response bytes and returns the id saved by the last EncodeInNativeFormat
			// call.
			return new object[] {currentConnectionId};
		}

		public override string EncodeInPS3Format(object[] arguments)
		{
		    XmlElement root = Utilities.CreateRootXmlElement("MBDisconnectRequest");

			// Arguments are expected in the order connection id, timeout.
			string connectionId = Utilities.ConvertIntoString (arguments [0]);
		    int timeout = Utilities.ConvertIntoInt (arguments [1]);

            root.SetAttribute ("connectionId", connectionId);
            root.SetAttribute ("timeOut", timeout.ToString ());

    		return root.OwnerDocument.InnerXml;
		}

		public override object[] DecodeFromPS3Format (string response)
		{
			string connectionId;

			// A null or empty response leaves the connection registered and yields an empty id.
			if ((response != string.Empty)&&(response != null))
			{

				string responseSchemaPath = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\External\Comm\59629a41-285f-11db-a98b-0800200c9a66\MBDisconnectResponse.xsd");
				string errorResponseSchemaPath = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\External\Comm\59629a41-285f-11db-a98b-0800200c9a66\MBErrorResponse.xsd");
				string[] schemaPathTab = { responseSchemaPath, errorResponseSchemaPath };
				XmlNode root = Utilities.GetRootNodeFromXmlBuffer(kernel,response, schemaPathTab);

				connectionId = root.Attributes["connectionId"].Value;

				// Removes the id named in the response, not the one sent in the request.
				mbProtocol.RemoveConnectionId(connectionId);
			}
			else
			{
				connectionId = string.Empty;
			}

			return new object[]{connectionId};
		}
	}
}
