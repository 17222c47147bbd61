// Stand-in for the DTM framework's host kernel (ArchitectureLayer.Architecture), which cannot be had.
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace ArchitectureLayer.Architecture
{
	public interface IKernel
	{
		FilesManager FilesManager { get; }

		string GetFullAbsoluteDataPath(string rootPath, string relativePath);
	}

	public class FilesManager
	{
		public XmlReaderSettings BuildXmlReaderSettings(string schemaPath, ValidationEventHandler validationHandler)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			settings.Schemas.Add(null, schemaPath);
			settings.ValidationEventHandler += validationHandler;
			return settings;
		}
	}

	public class Kernel : IKernel
	{
		private readonly string dataRoot;

		public Kernel(string dataRoot)
		{
			this.dataRoot = dataRoot;
			FilesManager = new FilesManager();
		}

		public FilesManager FilesManager { get; private set; }

		public string GetFullAbsoluteDataPath(string rootPath, string relativePath)
		{
			return Path.GetFullPath(Path.Combine(rootPath ?? dataRoot, relativePath.Replace('\\', Path.DirectorySeparatorChar)));
		}
	}
}
