/*
 * Reads a block of Modbus holding registers with function code 3. The XML path writes an
 * MBReadHoldingRegistersRequest and takes the connectionId and value attributes from the response.
 * The native path looks up the unit address for the connection id, builds a six-byte frame, and
 * decodes the reply's byte count and data into a hex string. The connection id saved by
 * EncodeInNativeFormat is what DecodeNativeFormat returns, so those two calls must pair up on the
 * same instance.
 */
using System;
using System.Collections.Generic;

using ArchitectureLayer.Architecture;
using System.Xml;
using Tools.Xml;
using System.IO;
using System.Text;

namespace RENLAVO.ModbusTCPProtocol.Requests
{
    internal class ReadParameter : SimpleRequestFoMB
    {
        private const byte REQUEST_CODE = 3;
        private const string REQUEST_ID = "READ_PARAMETER";

        private string currentConnectionId;

        public ReadParameter(IKernel kernel, ModbusTCPProtocol protocol)
            : base(REQUEST_ID, kernel, protocol)
        {

        }

        /// <summary>
        /// Lets derived classes reuse this encoding and decoding under their own request id.
        /// </summary>
        protected ReadParameter(string requestId, IKernel kernel, ModbusTCPProtocol protocol)
            : base(requestId, kernel, protocol)
        {
        }

        public override string EncodeInPS3Format(object[] arguments)
        {
            // Arguments are expected in the order connection id, start address, register count,
            // timeout.
            string connectionId = Utilities.ConvertIntoString(arguments[0]);
            UInt16 startAddress = Utilities.ConvertIntoUShort(arguments[1]);
            UInt16 numberOfPoints = Utilities.ConvertIntoUShort(arguments[2]);
            int timeOut = Utilities.ConvertIntoInt(arguments[3]);

            StringBuilder sb = new StringBuilder();
            XmlWriter w = Writing.CreateXmlWriter(true, true, sb);
            Writing.StartBuffer(w, "MBReadHoldingRegistersRequest", null, new KeyValuePair<string, string>[0]);
            w.WriteAttributeString("connectionId", connectionId);
            w.WriteAttributeString("startAddress", startAddress.ToString());
            w.WriteAttributeString("quantity", numberOfPoints.ToString());
            w.WriteAttributeString("timeOut", timeOut.ToString());
            Writing.CloseBuffer(w);
            return sb.ToString();
        }

        public override object[] DecodeFromPS3Format(string response)
        {
            object[] result;

            // Unlike the native decoder, which returns an empty array, a null or empty response
            // yields null.
            if ((response == null) || (response.Length == 0))
            {
                result = null;
            }
            else
            {
                string responsePath = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\External\Comm\59629a41-285f-11db-a98b-0800200c9a66\MBReadHoldingRegistersResponse.xsd");
                // The reader settings carry the response schema, so the buffer is checked while it
                // is read.
                XmlReaderSettings settings = kernel.FilesManager.BuildXmlReaderSettings(responsePath, null);
                StringReader localStringReader = new StringReader(response);
                XmlReader localXmlReader = XmlReader.Create(localStringReader, settings);
                // Moves the reader onto the response element so the GetAttribute calls below read
                // that element's attributes.
                localXmlReader.ReadToFollowing("MBReadHoldingRegistersResponse");

                string resultingConnectionId = localXmlReader.GetAttribute("connectionId");
                string resultingValue = localXmlReader.GetAttribute("value");

                result = new object[] { resultingConnectionId, resultingValue };
            }

            return result;
        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            currentConnectionId = Utilities.ConvertIntoString(arguments[0]);
            UInt16 address = Utilities.ConvertIntoUShort(arguments[1]);
            UInt16 nbr = Utilities.ConvertIntoUShort(arguments[2]);
            // The unit address comes from the protocol's connection table, so the id must already
            // have been registered by a connect.
            byte mbAddress = mbProtocol.GetMbAddress(currentConnectionId);

            // Address and count go high byte first; for example, address 258 and count 2 give
            // {mbAddress, 3, 0x01, 0x02, 0x00, 0x02}.
            return new byte[] { mbAddress, REQUEST_CODE, Utilities.GetMostSignificantByte(address), Utilities.GetLeastSignificantByte(address), Utilities.GetMostSignificantByte(nbr), Utilities.GetLeastSignificantByte(nbr) };
        }

        public override object[] DecodeNativeFormat(byte[] response)
        {
            // Byte 1 is the function code; a value other than 3, such as an exception reply,
            // yields an empty result.
            byte tag = response[1];
            object[] result;

            if (tag == REQUEST_CODE)
            {
                result = new object[2];
                // Byte 2 is the data byte count, two per register; for example, two registers give
                // 4, with the data at indices 3 to 6.
                UInt16 bytesReceived = response[2];
                byte[] value = new byte[bytesReceived];
                int responsePosition = 3;

                int i = 0;
                while (i < bytesReceived)
                {
                    value[i] = response[responsePosition];
                    i++;
                    responsePosition++;
                }

                result[0] = currentConnectionId;
                // Returns the raw register bytes as one hex string, paired with the connection id
                // saved at encode time.
                result[1] = Utilities.ConvertBytesTabToStringHex(value);
            }
            else
            {
                result = new object[0];
            }

            return result;
        }
    }
}
