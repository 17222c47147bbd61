/*
 * xUnit tests that run each request through the protocol registry in both native-frame and PS3 XML
 * form. They compare encoded bytes and strings exactly and check what decoding returns. xUnit
 * builds a new instance per test, so each test starts with a fresh protocol and no connections.
 * The unit id a connection maps to is read back as byte 0 of a READ_PARAMETER frame.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using ArchitectureLayer.Architecture;
using Error;
using RENLAVO.ModbusTCPProtocol;
using Xunit;

public class RequestTests
{
	/// <summary>
	/// Schema paths resolve under the test output folder, so the .xsd files must be present there.
	/// </summary>
	private readonly ModbusTCPProtocol protocol = new ModbusTCPProtocol(new Kernel(AppContext.BaseDirectory));

	/// <summary>
	/// Expects Connect to encode a read of one register at address 0 for the unit, then decodes a
	/// reply carrying two data bytes and returns the connection id it yields.
	/// </summary>
	private string ConnectNative(byte unitId)
	{
		SimpleRequestFoMB connect = protocol.GetRequest("Connect");
		Assert.Equal(new byte[] { unitId, 3, 0, 0, 0, 1 }, connect.EncodeInNativeFormat(unitId));
		return (string)connect.DecodeNativeFormat(new byte[] { unitId, 3, 2, 0, 0 })[0];
	}

	/// <summary>
	/// Throws KeyNotFoundException when the connection id is not registered.
	/// </summary>
	private byte UnitIdOf(string connectionId)
	{
		return protocol.GetRequest("READ_PARAMETER").EncodeInNativeFormat(connectionId, 0, 1)[0];
	}

	[Fact]
	public void ConnectKnowsTheNewConnectionInBothFormats()
	{
		SimpleRequestFoMB connect = protocol.GetRequest("Connect");
		Assert.Equal("<MBConnectRequest ipaddress=\"127.0.0.1\" tcpport=\"502\" unitid=\"7\" timeOut=\"1000\" />", connect.EncodeInPS3Format(new object[] { "127.0.0.1", "502", "7", "1000" }));
		Assert.Equal(new object[] { "c1" }, connect.DecodeFromPS3Format("<MBConnectResponse connectionId=\"c1\"/>"));
		// The test expects "c1" from the PS3 response to carry unit 7, taken from the PS3 request
		// encoded before it.
		Assert.Equal(7, UnitIdOf("c1"));
		Assert.Equal(9, UnitIdOf(ConnectNative(9)));
	}

	[Fact]
	public void DisconnectForgetsTheConnectionInBothFormats()
	{
		string id = ConnectNative(5);
		bool disconnected = false;
		// The handler is subscribed before the native encode, which is expected to return null and
		// raise the event at once.
		protocol.DisconnectedWhenEncapsulated += (sender, e) => disconnected = true;
		SimpleRequestFoMB disconnect = protocol.GetRequest("Disconnect");
		Assert.Null(disconnect.EncodeInNativeFormat(id));
		Assert.True(disconnected);
		// An empty byte array still decodes to the id of the disconnected connection.
		Assert.Equal(new object[] { id }, disconnect.DecodeNativeFormat(new byte[0]));
		Assert.Throws<KeyNotFoundException>(() => UnitIdOf(id));

		// Registers "c2" with no PS3 encode before it; only its removal is checked.
		protocol.GetRequest("Connect").DecodeFromPS3Format("<MBConnectResponse connectionId=\"c2\"/>");
		Assert.Equal("<MBDisconnectRequest connectionId=\"c2\" timeOut=\"100\" />", disconnect.EncodeInPS3Format(new object[] { "c2", 100 }));
		Assert.Equal(new object[] { "c2" }, disconnect.DecodeFromPS3Format("<MBDisconnectResponse connectionId=\"c2\"/>"));
		Assert.Throws<KeyNotFoundException>(() => UnitIdOf("c2"));
	}

	[Fact]
	public void ReadParameterReadsHoldingRegistersInBothFormats()
	{
		string id = ConnectNative(5);
		SimpleRequestFoMB read = protocol.GetRequest("READ_PARAMETER");
		Assert.Equal(new byte[] { 5, 3, 0, 16, 0, 2 }, read.EncodeInNativeFormat(id, 16, 2));
		// After the unit, function and byte count, the four data bytes come back as uppercase hex.
		Assert.Equal(new object[] { id, "0102A0B0" }, read.DecodeNativeFormat(new byte[] { 5, 3, 4, 1, 2, 0xA0, 0xB0 }));
		Assert.Equal("<MBReadHoldingRegistersRequest connectionId=\"c1\" startAddress=\"16\" quantity=\"2\" timeOut=\"100\" />", read.EncodeInPS3Format(new object[] { "c1", 16, 2, 100 }));
		Assert.Equal(new object[] { "c1", "0102" }, read.DecodeFromPS3Format("<MBReadHoldingRegistersResponse connectionId=\"c1\" value=\"0102\"/>"));
	}

	[Fact]
	public void ReadFunctionReadsRegisterOneInBothFormats()
	{
		string id = ConnectNative(5);
		SimpleRequestFoMB read = protocol.GetRequest("READ_FUNCTION");
		// Only the connection id is passed; address 1 and quantity 1 come from the register the
		// request names.
		Assert.Equal(new byte[] { 5, 3, 0, 1, 0, 1 }, read.EncodeInNativeFormat(id));
		Assert.Equal(new object[] { id, "0004" }, read.DecodeNativeFormat(new byte[] { 5, 3, 2, 0, 4 }));
		Assert.Equal("<MBReadHoldingRegistersRequest connectionId=\"c1\" startAddress=\"1\" quantity=\"1\" timeOut=\"100\" />", read.EncodeInPS3Format(new object[] { "c1", 100 }));
	}

	[Fact]
	public void WriteFamilyWritesRegisterZeroInBothFormats()
	{
		string id = ConnectNative(5);
		SimpleRequestFoMB write = protocol.GetRequest("WRITE_FAMILY");
		Assert.Equal(new byte[] { 5, 6, 0, 0, 0x12, 0x34 }, write.EncodeInNativeFormat(id, "4660"));
		Assert.Equal(new object[] { id }, write.DecodeNativeFormat(new byte[] { 5, 6, 0, 0, 0x12, 0x34 }));
		// PS3 encoding writes the connection id as given without looking it up, so "c1" needs no
		// registration here.
		Assert.Equal("<MBWriteSingleRegisterRequest connectionId=\"c1\" address=\"0\" value=\"4660\" timeOut=\"100\" />", write.EncodeInPS3Format(new object[] { "c1", 4660, 100 }));
		Assert.Equal(new object[] { "c1" }, write.DecodeFromPS3Format("<MBWriteSingleRegisterResponse connectionId=\"c1\"/>"));
	}

	[Fact]
	public void FailedResponsesAreRefused()
	{
		Assert.Throws<MBErrorException>(() => protocol.GetRequest("WRITE_FAMILY").DecodeFromPS3Format("<MBErrorResponse connectionId=\"c1\" errorCode=\"2\"/>"));
		// A response missing its connectionId is expected to fail schema validation.
		Assert.Throws<XmlSchemaValidationException>(() => protocol.GetRequest("Connect").DecodeFromPS3Format("<MBConnectResponse/>"));
		Assert.Throws<XmlSchemaValidationException>(() => protocol.GetRequest("READ_PARAMETER").DecodeFromPS3Format("<MBReadHoldingRegistersResponse connectionId=\"c1\" value=\"XY\"/>"));
		// Exception replies have the function code's high bit set (0x83, 0x86) and decode to empty
		// arrays.
		Assert.Empty(protocol.GetRequest("READ_PARAMETER").DecodeNativeFormat(new byte[] { 5, 0x83, 2 }));
		Assert.Empty(protocol.GetRequest("WRITE_FAMILY").DecodeNativeFormat(new byte[] { 5, 0x86, 2 }));
	}
}
