/*
 * Holds one request object per RequestId and hands it out by id. It also keeps the map from
 * connection id to Modbus unit id, which the requests fill, read and clear through the internal
 * methods. A connection must be added before any request encodes a frame for it, since
 * GetMbAddress throws KeyNotFoundException for an unknown id.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using RENLAVO.ModbusTCPProtocol.Requests;

namespace RENLAVO.ModbusTCPProtocol
{
	public class ModbusTCPProtocol
	{
		private readonly Dictionary<string, SimpleRequestFoMB> requests = new Dictionary<string, SimpleRequestFoMB>();
		private readonly Dictionary<string, byte> unitIds = new Dictionary<string, byte>();

		public event EventHandler DisconnectedWhenEncapsulated;

		public ModbusTCPProtocol(IKernel kernel)
		{
			SimpleRequestFoMB[] all = { new ConnectRequest(kernel, this), new DisconnectRequest(this, kernel), new ReadParameter(kernel, this), new ReadFunction(kernel, this), new WriteFamily(kernel, this) };
			foreach (SimpleRequestFoMB request in all)
			{
				requests.Add(request.RequestId, request);
			}
		}

		public SimpleRequestFoMB GetRequest(string requestId)
		{
			return requests[requestId];
		}

		/// <summary>
		/// Only the unit id is stored; ipAddress and tcpPort are ignored, and adding the same id
		/// again overwrites its unit id.
		/// </summary>
		internal void AddConnectionId(string connectionId, string ipAddress, UInt16 tcpPort, byte unitId)
		{
			unitIds[connectionId] = unitId;
		}

		internal void RemoveConnectionId(string connectionId)
		{
			unitIds.Remove(connectionId);
		}

		internal byte GetMbAddress(string connectionId)
		{
			return unitIds[connectionId];
		}

		internal void OnDisconnectedWhenEncapsulated()
		{
			DisconnectedWhenEncapsulated?.Invoke(this, EventArgs.Empty);
		}
	}
}
