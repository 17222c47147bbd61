// Example host: does the host kernel's part, one standard-input line per call (see README.md).
using System;
using System.Linq;
using ArchitectureLayer.Architecture;
using RENLAVO.ModbusTCPProtocol;

ModbusTCPProtocol protocol = new ModbusTCPProtocol(new Kernel(AppContext.BaseDirectory));
protocol.DisconnectedWhenEncapsulated += (sender, e) => Console.WriteLine("disconnected");

string line;
while ((line = Console.ReadLine()) != null)
{
	// Each line reads "<verb> <format> <requestId> [arguments...]". The verb "encode" encodes and
	// any other verb decodes; the format "ps3" picks XML and any other word picks the native
	// frame.
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length < 3)
	{
		continue;
	}
	try
	{
		// An unknown request id throws KeyNotFoundException, which is printed as an error line.
		SimpleRequestFoMB request = protocol.GetRequest(words[2]);
		string[] arguments = words.Skip(3).ToArray();
		if (words[0] == "encode" && words[1] == "ps3")
		{
			Console.WriteLine(request.EncodeInPS3Format(arguments));
		}
		else if (words[0] == "encode")
		{
			byte[] frame = request.EncodeInNativeFormat(arguments);
			Console.WriteLine(frame == null ? "" : Convert.ToHexString(frame));
		}
		else
		{
			// Native decoding joins the remaining words before hex parsing, so "0503 02 0004" and
			// "0503020004" give the same bytes.
			object[] result = words[1] == "ps3" ? request.DecodeFromPS3Format(string.Join(" ", arguments)) : request.DecodeNativeFormat(Convert.FromHexString(string.Concat(arguments)));
			Console.WriteLine(result == null ? "" : string.Join(" ", result));
		}
	}
	catch (Exception exception)
	{
		Console.WriteLine("error: " + exception.Message);
	}
}
