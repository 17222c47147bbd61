/*
 * Builds a Modbus TCP connect request in two forms, a native frame and an XML message, and
 * registers a connection id with the owning protocol once a reply is accepted. The encode step
 * stores the unit id and, in the XML path, the IP address and port in fields, and the matching
 * decode step passes those fields to AddConnectionId, so each decode must follow its encode on the
 * same instance. In the native path the id is a GUID made locally; in the XML path it comes from
 * the response.
 */
using System;
using System.Xml;
using ArchitectureLayer.Architecture;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
    internal class ConnectRequest : SimpleRequestFoMB
    {
        private const string REQUEST_ID = "Connect";
        private const byte READ_REQUEST_CODE = 3;
        private string currentConnectionId;
        private byte currentModbusUnitId;
        private string currentIpAddress;
        /// <summary>
        /// Defaults to 502, the registered Modbus TCP port, and is used unless an XML encode has
        /// set another port.
        /// </summary>
        private UInt16 currentTcpPort = 502;


        public ConnectRequest(IKernel kernel, ModbusTCPProtocol owner)
            : base(REQUEST_ID, kernel, owner)
        {
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            // A fresh id for each native connect attempt, returned by DecodeNativeFormat only if
            // the device answers.
            currentConnectionId = Guid.NewGuid().ToString();
            currentModbusUnitId = Utilities.ConvertIntoByte(arguments[0]);

            // Unit id, function code 3, start address 0x0000 and quantity 0x0001: a one-register
            // read whose answer decides whether the connect succeeded.
            return new byte[] { currentModbusUnitId, READ_REQUEST_CODE, 0, 0, 0, 1 };
        }

        public override object[] DecodeNativeFormat(byte[] response)
        {
            object[] result;

            // Byte 1 of the reply is the function code; a Modbus exception reply sets its high bit
            // (3 becomes 0x83), so an exception yields an empty result and registers nothing.
            if (response[1] == READ_REQUEST_CODE)
            {
                mbProtocol.AddConnectionId(currentConnectionId, currentIpAddress, currentTcpPort, currentModbusUnitId);
                result = new object[] { currentConnectionId };
            }
            else
            {
                result = new object[0];
            }
            return result;
        }


        public override string EncodeInPS3Format(object[] arguments)
        {
            XmlElement root = Utilities.CreateRootXmlElement("MBConnectRequest");

            // Arguments are expected in the order IP address, TCP port, unit id, timeout.
            currentIpAddress = (string)arguments[0];
            currentTcpPort = Utilities.ConvertIntoUShort(arguments[1]);
            currentModbusUnitId = Utilities.ConvertIntoByte(arguments[2]);
            int timeOut = Utilities.ConvertIntoInt(arguments[3]);

            root.SetAttribute("ipaddress", currentIpAddress);
            root.SetAttribute("tcpport", currentTcpPort.ToString());
            root.SetAttribute("unitid", currentModbusUnitId.ToString());
            root.SetAttribute("timeOut", timeOut.ToString());

            return root.OwnerDocument.InnerXml;
        }

        public override object[] DecodeFromPS3Format(string response)
        {
            string connectionId;

            // A null or empty response registers nothing and yields an empty connection id.
            if ((response != string.Empty) && (response != null))
            {
                string responseSchemaPath = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\External\Comm\59629a41-285f-11db-a98b-0800200c9a66\MBConnectResponse.xsd");
                string errorResponseSchemaPath = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\External\Comm\59629a41-285f-11db-a98b-0800200c9a66\MBErrorResponse.xsd");
                string[] schemaPathTab = { responseSchemaPath, errorResponseSchemaPath };
                // The buffer is checked against either the normal response schema or the error
                // response schema.
                XmlNode root = Utilities.GetRootNodeFromXmlBuffer(kernel, response, schemaPathTab);

                connectionId = root.Attributes["connectionId"].Value;
                // Pairs the id chosen by the peer with the address, port and unit id kept by the
                // preceding EncodeInPS3Format.
                mbProtocol.AddConnectionId(connectionId, currentIpAddress, currentTcpPort, currentModbusUnitId);
            }
            else
            {
                connectionId = string.Empty;
            }
            return new object[] { connectionId };
        }
    }
}
