// Stand-in for the group object of an OPC DA server (COM, Windows only): a managed object with the
// group's item management, sync/async IO and connection point, over an in-memory item table.
// Values written through the group, or set here with SetValue, go to the advised data callback.
using OPC.Data.Enum;
using OPC.Data.Interface;
using OPC.Data.Struct;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace StandIns
{
    public class OpcDaGroup : IOPCItemMgt, IOPCSyncIO, IOPCAsyncIO2, IConnectionPointContainer, IConnectionPoint
    {
        const int OPC_E_UNKNOWNITEMID = unchecked((int)0xC0040007);

        private readonly int clientGroup;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<int, KeyValuePair<string, int>> items = new Dictionary<int, KeyValuePair<string, int>>(); // server handle → item id, client handle
        private IOPCDataCallback sink;
        private int nextHandle = 1;
        private bool enabled = true;

        /// <param name="clientGroup">the client's group handle, given back in every callback</param>
        /// <param name="itemIds">the items the server knows</param>
        public OpcDaGroup(int clientGroup, params string[] itemIds)
        {
            this.clientGroup = clientGroup;
            foreach (var id in itemIds) values[id] = null;
        }

        public object this[string itemId] { get { lock (values) return values[itemId]; } }

        /// <summary>Changes a value on the server side; the advised client gets OnDataChange.</summary>
        public void SetValue(string itemId, object value)
        {
            lock (values) values[itemId] = value;
            // OnDataChange fires at once on each change, with none of the update rate, deadband or
            // active-state checks a real group applies.
            if (enabled) Callback(0, items.Where(i => i.Value.Key == itemId).Select(i => i.Key).ToArray(), sink.OnDataChange);
        }

        public int AddItems(int dwCount, IntPtr pItemArray, out IntPtr ppAddResults, out IntPtr ppErrors)
        {
            int defSize = Marshal.SizeOf(typeof(OPCItem)), resultSize = 16 + IntPtr.Size;
            ppAddResults = Marshal.AllocCoTaskMem(resultSize * dwCount);
            ppErrors = Marshal.AllocCoTaskMem(4 * dwCount);
            for (int i = 0; i < dwCount; i++)
            {
                var def = (OPCItem)Marshal.PtrToStructure(pItemArray + i * defSize, typeof(OPCItem));
                bool known;
                lock (values) known = values.ContainsKey(def.ItemID ?? "");
                int handle = known ? nextHandle++ : 0;
                if (known) items[handle] = new KeyValuePair<string, int>(def.ItemID, def.ClientId);
                IntPtr r = ppAddResults + i * resultSize;
                Marshal.WriteInt32(r, 0, handle);
                // Every item reports VT_VARIANT as its canonical type here, where a real server
                // gives the item's own type.
                Marshal.WriteInt16(r, 4, (short)VarEnum.VT_VARIANT);
                Marshal.WriteInt16(r, 6, 0);
                Marshal.WriteInt32(r, 8, 3); // OPC_READABLE | OPC_WRITEABLE
                Marshal.WriteInt32(r, 12, 0);
                Marshal.WriteIntPtr(r, 16, IntPtr.Zero);
                Marshal.WriteInt32(ppErrors, i * 4, known ? 0 : OPC_E_UNKNOWNITEMID);
            }
            return 0;
        }

        public int RemoveItems(int dwCount, int[] phServer, out IntPtr ppErrors)
        {
            foreach (var h in phServer) items.Remove(h);
            ppErrors = Errors(phServer);
            return 0;
        }

        public int Write(int dwCount, int[] phServer, object[] pItemValues, out IntPtr ppErrors)
        {
            for (int i = 0; i < dwCount; i++)
                if (items.TryGetValue(phServer[i], out var item)) SetValue(item.Key, pItemValues[i]);
            ppErrors = Errors(phServer);
            return 0;
        }

        // IOPCAsyncIO2: each completion is called back before the call returns.
        public int Read(int dwCount, int[] phServer, int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors)
        {
            pdwCancelID = dwTransactionID;
            ppErrors = Errors(phServer);
            Callback(dwTransactionID, phServer, sink.OnReadComplete);
            return 0;
        }

        public int Write(int dwCount, int[] phServer, object[] pItemValues, int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors)
        {
            pdwCancelID = dwTransactionID;
            int hr = Write(dwCount, phServer, pItemValues, out ppErrors);
            sink.OnWriteComplete(dwTransactionID, clientGroup, hr, dwCount, phServer.Select(h => items[h].Value).ToArray(), new int[dwCount]);
            return hr;
        }

        public void Refresh2(OPCDATASOURCE dwSource, int dwTransactionID, out int pdwCancelID)
        {
            pdwCancelID = dwTransactionID;
            Callback(dwTransactionID, items.Keys.ToArray(), sink.OnDataChange);
        }

        /// <summary>
        /// A real server returns E_FAIL and sends no OnCancelComplete for a finished transaction;
        /// here every transaction has already finished, yet the cancel is always confirmed.
        /// </summary>
        public void Cancel2(int dwCancelID) => sink.OnCancelComplete(dwCancelID, clientGroup);
        public void SetEnable(bool bEnable) => enabled = bEnable;
        public void GetEnable(out bool pbEnable) => pbEnable = enabled;

        private delegate void DataCallback(int dwTransid, int hGroup, int hrMasterquality, int hrMastererror, int dwCount, int[] pClientIdItems, IntPtr pvValues, short[] pwQualities, long[] pftTimeStamps, int[] ppErrors);

        /// <summary>Sends the items' values as the VARIANT array the callback reads.</summary>
        private void Callback(int transactionId, int[] handles, DataCallback callback)
        {
            if (sink == null || handles.Length == 0) return;
            int variantSize = IntPtr.Size == 8 ? 24 : 16;
            IntPtr pValues = Marshal.AllocCoTaskMem(variantSize * handles.Length);
            try
            {
                for (int i = 0; i < handles.Length; i++)
                    lock (values) Marshal.GetNativeVariantForObject(values[items[handles[i]].Key], pValues + i * variantSize);
                // Quality is always 0xC0, good, and each timestamp is the current time rather than
                // the value's change time as from a real server.
                callback(transactionId, clientGroup, 0, 0, handles.Length, handles.Select(h => items[h].Value).ToArray(), pValues,
                    handles.Select(h => (short)0xC0).ToArray(), handles.Select(h => DateTime.UtcNow.ToFileTimeUtc()).ToArray(), new int[handles.Length]);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pValues);
            }
        }

        /// <summary>
        /// Unknown handles report OPC_E_UNKNOWNITEMID here, where a real server gives
        /// OPC_E_INVALIDHANDLE, and callers still get 0 instead of S_FALSE.
        /// </summary>
        private IntPtr Errors(int[] handles)
        {
            IntPtr p = Marshal.AllocCoTaskMem(4 * Math.Max(1, handles.Length));
            for (int i = 0; i < handles.Length; i++)
                Marshal.WriteInt32(p, i * 4, items.ContainsKey(handles[i]) ? 0 : OPC_E_UNKNOWNITEMID);
            return p;
        }

        // Connection point of IOPCDataCallback.
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) => ppCP = riid == typeof(IOPCDataCallback).GUID ? this : null;
        /// <summary>
        /// The cookie is always 1 and Unadvise ignores it, where a real connection point gives
        /// CONNECT_E_NOCONNECTION for an unknown cookie.
        /// </summary>
        public void Advise(object pUnkSink, out int pdwCookie) { sink = (IOPCDataCallback)pUnkSink; pdwCookie = 1; }
        public void Unadvise(int dwCookie) => sink = null;
        public void GetConnectionInterface(out Guid pIID) => pIID = typeof(IOPCDataCallback).GUID;
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => ppCPC = this;

        // Not used by the client's read, write and data-change paths. The sync Read is left out:
        // its caller frees the values with oleaut32's VariantClear, which Mono does not have.
        public int Read(OPCDATASOURCE dwSource, int dwCount, int[] phServer, out IntPtr ppItemValues, out IntPtr ppErrors) => throw new NotImplementedException();
        public int ValidateItems(int dwCount, OPCItem[] pItemArray, bool bBlobUpdate, out IntPtr ppValidationResults, out IntPtr ppErrors) => throw new NotImplementedException();
        public int SetActiveState(int dwCount, int[] phServer, bool bActive, out IntPtr ppErrors) => throw new NotImplementedException();
        public int SetClientHandles(int dwCount, int[] phServer, int[] phClient, out IntPtr ppErrors) => throw new NotImplementedException();
        public int SetDatatypes(int dwCount, int[] phServer, short[] pRequestedDatatypes, out IntPtr ppErrors) => throw new NotImplementedException();
        public int CreateEnumerator(ref Guid riid, out object ppUnk) => throw new NotImplementedException();
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotImplementedException();
        public void EnumConnections(out IEnumConnections ppEnum) => throw new NotImplementedException();
    }
}
