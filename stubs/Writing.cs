// Stand-in for the DTM framework's Tools.Xml library, which cannot be had.
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Tools.Xml
{
	public static class Writing
	{
		public static XmlWriter CreateXmlWriter(bool omitXmlDeclaration, bool indent, StringBuilder output)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = omitXmlDeclaration;
			settings.Indent = indent;
			return XmlWriter.Create(output, settings);
		}

		public static void StartBuffer(XmlWriter writer, string rootName, string namespaceUri, KeyValuePair<string, string>[] attributes)
		{
			writer.WriteStartElement(rootName, namespaceUri);
			foreach (KeyValuePair<string, string> attribute in attributes)
			{
				writer.WriteAttributeString(attribute.Key, attribute.Value);
			}
		}

		public static void CloseBuffer(XmlWriter writer)
		{
			writer.WriteEndElement();
			writer.Close();
		}
	}
}
