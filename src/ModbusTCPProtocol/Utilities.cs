/*
 * Helpers shared by the requests: invariant-culture conversion of loosely typed arguments, high
 * and low byte splitting for frames, and XML building with schema-validated parsing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using ArchitectureLayer.Architecture;
using Error;

namespace RENLAVO.ModbusTCPProtocol
{
	internal static class Utilities
	{
		public static byte ConvertIntoByte(object value)
		{
			return Convert.ToByte(value, CultureInfo.InvariantCulture);
		}

		public static UInt16 ConvertIntoUShort(object value)
		{
			// A string such as "4660" is parsed as decimal; values outside 0 to 65535 throw
			// OverflowException.
			return Convert.ToUInt16(value, CultureInfo.InvariantCulture);
		}

		public static int ConvertIntoInt(object value)
		{
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static string ConvertIntoString(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static byte GetMostSignificantByte(UInt16 value)
		{
			return (byte)(value >> 8);
		}

		public static byte GetLeastSignificantByte(UInt16 value)
		{
			return (byte)value;
		}

		public static string ConvertBytesTabToStringHex(byte[] bytes)
		{
			return Convert.ToHexString(bytes);
		}

		public static XmlElement CreateRootXmlElement(string name)
		{
			XmlDocument document = new XmlDocument();
			// AppendChild returns the appended element, so callers reach the document through its
			// OwnerDocument.
			return (XmlElement)document.AppendChild(document.CreateElement(name));
		}

		public static XmlNode GetRootNodeFromXmlBuffer(IKernel kernel, string buffer, string[] schemaPaths)
		{
			XmlReaderSettings settings = kernel.FilesManager.BuildXmlReaderSettings(schemaPaths[0], null);
			for (int i = 1; i < schemaPaths.Length; i++)
			{
				// Schemas after the first are merged into one set, so the buffer passes if it
				// matches any one of them.
				settings.Schemas.Add(kernel.FilesManager.BuildXmlReaderSettings(schemaPaths[i], null).Schemas);
			}

			XmlDocument document = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(new StringReader(buffer), settings))
			{
				document.Load(reader);
			}

			XmlElement root = document.DocumentElement;
			// This check runs after validation, so an error reply must itself satisfy one of the
			// schemas before it becomes an MBErrorException.
			if (root.Name == "MBErrorResponse")
			{
				throw new MBErrorException("MBErrorResponse: error code " + root.GetAttribute("errorCode"));
			}
			return root;
		}
	}
}
