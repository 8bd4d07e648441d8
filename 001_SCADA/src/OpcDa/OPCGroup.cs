/*
 * Wraps one OPC DA server group. The COM group object handed to the constructor is cast to
 * item-management, state, sync and async I/O interfaces, and the newer version of each is
 * preferred over the older one. Items are added, validated and removed through native arrays that
 * are either built by hand or marshalled by interop. Every result or error array the server
 * allocates is read into managed objects and then freed here. Sync reads and writes return values
 * or per-item HRESULTs directly. Async calls return at once, and their results arrive through the
 * IOPCDataCallback methods once InitAsyn has registered this object; those methods raise the
 * public events, and Dispose unadvises the callback and releases the COM references.
 */
using OPC.Data;
using OPC.Data.Class;
using OPC.Data.Enum;
using OPC.Data.Interface;
using OPC.Data.Struct;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SCADA.OpcDa
{
    /// <summary>
    /// Acts as its own data-callback sink, so after InitAsyn the server calls the On... callback
    /// methods below on this instance, and each callback is filtered by group handle before an
    /// event is raised.
    /// </summary>
    public class OPCGroup : IOPCDataCallback, IDisposable
    {

        /// <summary>
        /// Interface views of the one group object passed to the constructor; at most one of each
        /// newer/older pair is set, and every method uses the newer one when it is non-null.
        /// </summary>
        IOPCItemMgt _itemMgt = null;
        IOPCGroupStateMgt2 _grpState2 = null;
        IOPCGroupStateMgt _grpState = null;
        IOPCAsyncIO3 _async3 = null;
        IOPCSyncIO2 _sync2 = null;
        IOPCAsyncIO2 _async2 = null;
        IOPCSyncIO _sync = null;

        /// <summary>
        /// Connection-point references that InitAsyn uses to register the callback and Dispose uses
        /// to undo that registration.
        /// </summary>
        IConnectionPointContainer _pIConnectionPointContainer = null;
        IConnectionPoint _connectionPoint = null;

        /// <summary>
        /// Lock taken by ReadOpcItemResults and SyncWriteItems, so two threads never run either
        /// body at once on this group.
        /// </summary>
        readonly object _syncRoot = new object();

        /// <summary>
        /// Cookie returned by Advise; Dispose passes it to Unadvise to detach the callback.
        /// </summary>
        int _asyncCookie = 0;

        /// <summary>
        /// Set by the first InitAsyn call so that later calls skip a second Advise.
        /// </summary>
        bool _isInitAsyn = false;

        /// <summary>
        /// Raised from the matching IOPCDataCallback methods, on the thread that delivers the COM
        /// callback.
        /// </summary>
        public event EventHandler<DataChangeEventArgs> DataChanged;
        public event EventHandler<DataChangeEventArgs> ReadCompleted;
        public event EventHandler<WriteCompleteEventArgs> WriteCompleted;
        public event EventHandler<CompleteEventArgs> CancelCompleted;

        private void OnDataChanged(DataChangeEventArgs e)
        {
            DataChanged?.Invoke(this, e);
        }

        private void OnReadCompleted(DataChangeEventArgs e)
        {
            ReadCompleted?.Invoke(this, e);
        }

        private void OnWriteCompleted(WriteCompleteEventArgs e)
        {
            WriteCompleted?.Invoke(this, e);
        }

        private void OnCancelCompleted(CompleteEventArgs e)
        {
            CancelCompleted?.Invoke(this, e);
        }

        // Summary
        //     获取组分配给客户端的ID。
        public int ClientId { get; private set; }

        //     获取服务器分配给此组的ID。
        public int ServerId { get; private set; }

        //     获取组名。
        public string Name { get; private set; }

        //     获取此组的死区百分比。
        public float Deadband { get; private set; }

        //     获取组进行缓存读操作时更新数据值的最大速率（毫秒）。
        public int UpdateRate
        {
            // Each read queries the server through GetState instead of caching, so the value
            // reflects any revision the server made.
            get
            {
                return GetState().UpdateRate;
            }
            // Delegates to SetGroupUpdateRate and does not keep the revised rate the server picks,
            // so read the property back to see the rate actually applied.
            set
            {
                SetGroupUpdateRate(value);
            }
        }

        //     获取组是否处于活动状态。
        public bool Active { get; private set; }

        /// <summary>
        /// A cast on a COM object runs QueryInterface and throws InvalidCastException when the
        /// interface is missing, which is what drives the newer-then-older fallbacks; if both casts
        /// fail, the exception is only traced. Active and Deadband are stored as given, without
        /// asking the server.
        /// </summary>
        public OPCGroup(OPCServer server, int clientId, int serverId, string name, int updateRate, float deadband, bool active, object itemMgt)
        {
            ClientId = clientId;
            ServerId = serverId;
            Name = name;
            Active = active;
            Deadband = deadband;
            try
            {
                _async3 = (IOPCAsyncIO3)itemMgt;
            }
            catch
            {
                try
                {
                    _async2 = (IOPCAsyncIO2)itemMgt;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
            try
            {
                _sync2 = (IOPCSyncIO2)itemMgt;
            }
            catch
            {
                try
                {
                    _sync = (IOPCSyncIO)itemMgt;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
            try
            {
                _grpState2 = (IOPCGroupStateMgt2)itemMgt;
            }
            catch
            {
                try
                {
                    _grpState = (IOPCGroupStateMgt)itemMgt;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
            // These two casts are unguarded, so an object that lacks item management or connection
            // points makes the constructor throw.
            _itemMgt = (IOPCItemMgt)itemMgt;
            _pIConnectionPointContainer = (IConnectionPointContainer)itemMgt;
        }

        /// <summary>
        /// Pushes every field of state to the server through whichever state interface is present;
        /// only one branch can run, because the constructor sets at most one of the two fields.
        /// </summary>
        public void SetState(OPCGroupState state)
        {
            if (_grpState2 != null)
            {
                _grpState2.SetState(new int[] { state.UpdateRate }, out state.UpdateRate, new bool[] { state.Active },
                    new int[] { state.TimeBias }, new float[] { state.Deadband }, new int[] { state.LocaleId },
                    new int[] { state.ClientId });
            }
            if (_grpState != null)
            {
                _grpState.SetState(ref state.UpdateRate, out state.UpdateRate, ref state.Active, ref state.TimeBias,
                    ref state.Deadband, ref state.LocaleId, ref state.ClientId);
            }
        }

        /// <summary>
        /// Reads the full state from the server on each call, preferring the v2 interface; the out
        /// parameters fill the returned struct entirely.
        /// </summary>
        public OPCGroupState GetState()
        {
            OPCGroupState state = new OPCGroupState();
            if (_grpState2 != null)
            {
                _grpState2.GetState(out state.UpdateRate, out state.Active, out state.Name,
                    out state.TimeBias, out state.Deadband, out state.LocaleId, out state.ClientId,
                    out state.ServerId);
            }
            else
            {
                _grpState.GetState(out state.UpdateRate, out state.Active, out state.Name,
                    out state.TimeBias, out state.Deadband, out state.LocaleId, out state.ClientId,
                    out state.ServerId);
            }
            return state;
        }

        // Summary:
        //     设置组是否处于活动状态。
        //
        // Parameters:
        //   active:
        //     true 激活，false失效。
        public int SetGroupActive(bool active)
        {
            int revisedUpdateRate;
            // The v2 interface takes its settings as optional arrays, so passing null leaves those
            // settings unchanged and only the active flag is sent; the return value is the
            // server's HRESULT.
            if (_grpState2 != null)
            {
                return _grpState2.SetState(null, out revisedUpdateRate, new bool[] { active }, null, null, null, null);
            }
            else
            {
                // The older interface needs every field, so the current state is read first and
                // sent back with only the active flag replaced.
                OPCGroupState state = GetState();
                bool loActive = active;
                return _grpState.SetState(ref state.UpdateRate, out state.UpdateRate, ref loActive, ref state.TimeBias, ref state.Deadband, ref state.LocaleId,
                    ref state.ClientId);
            }
        }

        // Summary:
        //     设置组的更新速率。
        //
        // Parameters:
        //   updateRate:
        //     服务器请求传播基础设备的数据更改所请求的最大更新速率的周期（ms）。
        //
        // Returns:
        //     一个整数，一个服务器可以真正支持的更新率(以毫秒为单位)。
        public int SetGroupUpdateRate(int updateRate)
        {
            // Returns the revised rate the server reports, not the rate that was requested.
            int revicedUpdateRate;
            if (_grpState2 != null)
            {
                // Only the update-rate array is passed; null leaves every other setting as it is.
                _grpState2.SetState(new int[] { updateRate }, out revicedUpdateRate, null, null, null, null, null);
                return revicedUpdateRate;
            }
            else
            {
                // Current settings are read first so that the older SetState call, which needs all
                // fields, can send them back unchanged.
                OPCGroupState state = GetState();
                int loRevUpdateRate;
                _grpState.SetState(ref updateRate, out loRevUpdateRate, ref state.Active, ref state.TimeBias,
                    ref state.Deadband, ref state.LocaleId, ref state.ClientId);

                return loRevUpdateRate;
            }
        }

        /// <summary>
        /// On 64-bit processes the OPCITEMDEF array is built by hand with explicit padding; on
        /// 32-bit processes StructureToPtr over the OPCItem layout is used instead. With canRetry
        /// true, if any item reports a nonzero error, every returned server ID is removed, the
        /// thread sleeps one second and the whole list is added once more with retries off. That
        /// means at most two AddItems round-trips happen, and only the second result set is
        /// returned.
        /// </summary>
        public OPCItemResult[] AddItems(IList<OPCItem> items, bool canRetry = true)
        {
            List<IntPtr> itemStrings = null;
            IntPtr pItemDef = IntPtr.Size == 8 ? ConvertOpcItemsToIntPtr(items, out itemStrings) : ArrayToIntptr(items.ToArray());
            int count = _itemMgt.AddItems(items.Count, pItemDef, out IntPtr pResults, out IntPtr pErrors);
            // The access-path and item-ID strings are freed once the call has returned; on 32-bit
            // processes itemStrings stays null and nothing is freed here.
            itemStrings?.ForEach(Marshal.FreeCoTaskMem);
            if (HRESULTS.Failed(count))
            {
                Marshal.ThrowExceptionForHR(count);
                if (pItemDef != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pItemDef);
                }
                return null;
            }
            //读取
            var results = ReadOpcItemResults(items.Count, pResults, pErrors);

            //释放
            if (pItemDef != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pItemDef);
            }
            if (canRetry)
            {
                //检查并重新添加
                if (results.Any(m => m.Error != 0))
                {
                    // Removes every item from this call, not only the failed ones, so the retry
                    // starts from an empty set.
                    RemoveItems(results.Select(m => m.ServerId).ToArray());
                    //保证能够删除
                    System.Threading.Thread.Sleep(1000);
                    return AddItems(items, false);
                }
            }
            return results;
        }

        /// <summary>
        /// Lays the items out back to back with StructureToPtr at a stride of
        /// Marshal.SizeOf(OPCItem); with 3 items of size S the block is 3*S bytes and item 2 starts
        /// at 2*S. Null input yields IntPtr.Zero, and the caller frees the block.
        /// </summary>
        private IntPtr ArrayToIntptr(OPCItem[] source)
        {
            if (source == null)
            {
                return IntPtr.Zero;
            }
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(OPCItem)) * source.Length);
            long pos = ptr.ToInt64();
            for (int i = 0; i < source.Length; i++)
            {
                IntPtr newPtr = new IntPtr(pos);
                Marshal.StructureToPtr(source[i], newPtr, false);
                pos += Marshal.SizeOf(typeof(OPCItem));
            }
            return ptr;
        }

        /// <summary>
        /// Writes OPCITEMDEF records by hand, in this order: access-path and item-ID pointers to
        /// Unicode strings, active flag, client handle, blob size 0, a null blob pointer, requested
        /// type and a zero reserved word. A record is 48 bytes with 8-byte pointers (8+8+4+4+4, 4
        /// pad, 8+2+2, 4 pad) and 28 bytes with 4-byte pointers, so the allocation formula and the
        /// offset steps below must change together. Each string pointer is added to autoIntPtr for
        /// the caller to free.
        /// </summary>
        private IntPtr ConvertOpcItemsToIntPtr(IList<OPCItem> items, out List<IntPtr> autoIntPtr)
        {
            var sizeOfString = Marshal.SizeOf(typeof(IntPtr));
            var itemCount = items.Count;
            int dataIndex = 0;
            IntPtr dataPtr = IntPtr.Zero;
            dataPtr = Marshal.AllocCoTaskMem(((sizeOfString + sizeOfString) + 4 + 4 + 4 + (sizeOfString == 8 ? 4 : 0) + sizeOfString + 4 + (sizeOfString == 8 ? 4 : 0)) * itemCount);
            //申请的字符串内存，由调用者在 AddItems 之后释放
            autoIntPtr = new List<IntPtr>(itemCount * 2);
            foreach (var item in items)
            {
                var ptr0 = Marshal.StringToCoTaskMemUni(item.szAccessPath);
                autoIntPtr.Add(ptr0);
                Marshal.WriteIntPtr(dataPtr, dataIndex, ptr0);
                dataIndex += sizeOfString;

                var ptr1 = Marshal.StringToCoTaskMemUni(item.ItemID);
                autoIntPtr.Add(ptr1);
                Marshal.WriteIntPtr(dataPtr, dataIndex, ptr1);
                dataIndex += sizeOfString;

                Marshal.WriteInt32(dataPtr, dataIndex, item.bActive ? 1 : 0);
                dataIndex += 4;
                Marshal.WriteInt32(dataPtr, dataIndex, item.ClientId);
                dataIndex += 4;
                // Blob size is always written as 0, matching the null blob pointer written below.
                Marshal.WriteInt32(dataPtr, dataIndex, 0);
                dataIndex += 4;
                // On 64-bit processes the next field is a pointer, so 4 pad bytes keep it 8-byte
                // aligned.
                if (sizeOfString == 8)
                {
                    dataIndex += 4;
                }
                Marshal.WriteIntPtr(dataPtr, dataIndex, IntPtr.Zero);
                dataIndex += sizeOfString;
                Marshal.WriteInt16(dataPtr, dataIndex, item.vtRequestedDataType);
                dataIndex += 2;
                Marshal.WriteInt16(dataPtr, dataIndex, (short)0);
                dataIndex += 2;
                // A trailing pad rounds the 64-bit record up to 48 bytes, a multiple of 8, so the
                // next record's pointers stay aligned.
                if (sizeOfString == 8)
                {
                    dataIndex += 4;
                }
            }
            return dataPtr;
        }

        /// <summary>
        /// Walks a server-allocated OPCITEMRESULT array, where each record holds a server handle,
        /// canonical type, reserved word, access rights, blob size and blob pointer. A record is 24
        /// bytes with 8-byte pointers and 20 bytes with 4-byte ones, and errorsPtr holds one
        /// HRESULT per item. Any blob is copied and then freed, and both arrays are freed in
        /// finally even if reading throws, so callers hand over ownership of all three.
        /// </summary>
        public OPCItemResult[] ReadOpcItemResults(int length, IntPtr dataPtr, IntPtr errorsPtr)
        {
            int dataIndex;
            OPCItemResult[] results;
            lock (_syncRoot)
            {
                try
                {
                    dataIndex = 0;

                    results = new OPCItemResult[length];
                    for (int i = 0; i < length; i++)
                    {
                        results[i] = new OPCItemResult();
                        results[i].ServerId = Marshal.ReadInt32(dataPtr, dataIndex);
                        dataIndex += 4;
                        short num2 = Marshal.ReadInt16(dataPtr, dataIndex);
                        dataIndex += 2;
                        // Types above 0x1000 are split into high-byte flags and a low-byte base
                        // type, so 0x2003 gives 0x2000 and 0x03; smaller values are kept whole
                        // with an empty subtype.
                        if (num2 > 0x1000)
                        {
                            results[i].CanonicalDataType = (VarEnum)(num2 & 65280);
                            results[i].CanonicalDataSubType = (VarEnum)(num2 & 0xff);
                        }
                        else
                        {
                            results[i].CanonicalDataType = (VarEnum)num2;
                            results[i].CanonicalDataSubType = VarEnum.VT_EMPTY;
                        }
                        results[i].Reserved = Marshal.ReadInt16(dataPtr, dataIndex);
                        dataIndex += 2;
                        results[i].AccessRights = Marshal.ReadInt32(dataPtr, dataIndex);
                        dataIndex += 4;
                        int size = Marshal.ReadInt32(dataPtr, dataIndex);
                        results[i].BlobSize = size;
                        dataIndex += 4;
                        IntPtr ptr = Marshal.ReadIntPtr(dataPtr, dataIndex);
                        // Advancing by the pointer size lands exactly on the next record, because
                        // the pointer is the last field.
                        dataIndex += IntPtr.Size;
                        if (ptr != IntPtr.Zero)
                        {
                            results[i].Blob = new byte[size];
                            for (int j = 0; j < size; j++)
                            {
                                results[i].Blob[j] = Marshal.ReadByte(ptr, j);
                            }
                            Marshal.FreeCoTaskMem(ptr);
                        }
                        // Errors sit in a separate array of 4 bytes per item, indexed by item
                        // rather than by dataIndex.
                        results[i].Error = Marshal.ReadInt32(errorsPtr, i * 4);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(dataPtr);
                    Marshal.FreeCoTaskMem(errorsPtr);
                }
            }
            return results;
        }
        /// <summary>
        /// Copies size 32-bit values out of a CoTaskMem block and frees the block even when copying
        /// throws.
        /// </summary>
        public static int[] Read(int size, IntPtr dataPtr)
        {
            int[] resultServerIds;
            try
            {
                resultServerIds = new int[size];
                for (int i = 0; i < size; i++)
                {
                    resultServerIds[i] = Marshal.ReadInt32(dataPtr, i * 4);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(dataPtr);
            }
            return resultServerIds;
        }
        /// <summary>
        /// Returns one HRESULT per server ID in input order, or null when the array is empty or the
        /// group has been released; a failing overall HRESULT throws instead.
        /// </summary>
        public int[] RemoveItems(int[] serverIds)
        {
            if (_itemMgt == null || serverIds.Length == 0)
            {
                return null;
            }
            int num = _itemMgt.RemoveItems(serverIds.Length, serverIds, out IntPtr pErrors);
            if (!HRESULTS.Succeeded(num))
            {
                Marshal.ThrowExceptionForHR(num);
            }
            return ReadErrors(serverIds.Length, pErrors);
        }

        public bool SetItemsActiveState(bool active, params int[] serverIds)
        {
            // Per-item errors are freed without being read, so only the overall HRESULT decides
            // the result, and a failure throws through ThrowExceptionForHR.
            int hresult = _itemMgt.SetActiveState(serverIds.Length, serverIds, active, out IntPtr pErrors);
            Marshal.FreeCoTaskMem(pErrors);
            if (HRESULTS.Succeeded(hresult))
                return true;
            Marshal.ThrowExceptionForHR(hresult);
            return false;
        }

        /// <summary>
        /// Same copy-then-free pattern as Read, used for every per-item error array the server
        /// returns.
        /// </summary>
        private static int[] ReadErrors(int length, IntPtr ptrErr)
        {
            int[] resultIds;
            try
            {
                resultIds = new int[length];
                for (int i = 0; i < length; i++)
                {
                    resultIds[i] = Marshal.ReadInt32(ptrErr, i * 4);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(ptrErr);
            }
            return resultIds;
        }

        /// <summary>
        /// Registers this object as the IOPCDataCallback sink on the group's connection point, so
        /// that data changes and async completions reach the events. The cookie and the connection
        /// point are kept for Dispose, and only the first call does anything.
        /// </summary>
        public void InitAsyn()
        {
            if (_isInitAsyn == true)
                return;
            _isInitAsyn = true;
            var iid = typeof(IOPCDataCallback).GUID;
            _pIConnectionPointContainer.FindConnectionPoint(ref iid, out IConnectionPoint _point);
            _point.Advise(this, out _asyncCookie);
            _connectionPoint = _point;
        }

        /// <summary>
        /// Cancels a pending async call using the cancel ID the server returned from
        /// AsyncReadItems, AsyncWriteItems or AsyncRefresh; completion is reported through
        /// CancelCompleted.
        /// </summary>
        public void AsyncCancel(int cancelId)
        {
            if (_itemMgt == null || (_async3 == null && _async2 == null))
            {
                return;
            }
            _async3?.Cancel2(cancelId);
            _async2?.Cancel2(cancelId);
        }

        /// <summary>
        /// Reports whether the server sends OnDataChange callbacks for this group; returns false
        /// when no async interface exists.
        /// </summary>
        public bool AsyncGetEnable()
        {
            if (_itemMgt == null || (_async3 == null && _async2 == null))
            {
                return false;
            }
            var enable = false;
            _async3?.GetEnable(out enable);
            _async2?.GetEnable(out enable);
            return enable;
        }

        /// <summary>
        /// Starts an async read. The returned array holds per-item HRESULTs for starting the read,
        /// and the values arrive later in OnReadComplete with the same transactionId. Returns null
        /// for empty input or when no async interface exists, leaving cancelId at 0.
        /// </summary>
        public int[] AsyncReadItems(int[] serverIds, int transactionId, out int cancelId)
        {
            cancelId = 0;
            if (_itemMgt == null || (_async3 == null && _async2 == null) || serverIds.Length == 0)
            {
                return null;
            }
            var num = 0;
            IntPtr ppErrors;
            if (_async3 != null)
            {
                num = _async3.Read(serverIds.Length, serverIds, transactionId, out cancelId, out ppErrors);
            }
            else
            {
                num = _async2.Read(serverIds.Length, serverIds, transactionId, out cancelId, out ppErrors);
            }
            if (HRESULTS.Failed(num))
            {
                Marshal.ThrowExceptionForHR(num);
            }
            return ReadErrors(serverIds.Length, ppErrors);
        }

        /// <summary>
        /// Asks the server to send all active items from the given source through OnDataChange;
        /// returns without action, leaving cancelId at 0, when no async interface exists.
        /// </summary>
        public void AsyncRefresh(OPCDATASOURCE source, int transactionId, out int cancelId)
        {
            cancelId = 0;
            if (_itemMgt == null || (_async3 == null && _async2 == null))
            {
                return;
            }
            _async3?.Refresh2(source, transactionId, out cancelId);
            _async2?.Refresh2(source, transactionId, out cancelId);
        }

        /// <summary>
        /// Turns OnDataChange delivery on or off for this group; does nothing without an async
        /// interface.
        /// </summary>
        public void AsyncSetEnable(bool enable)
        {
            if (_itemMgt == null || (_async3 == null && _async2 == null))
            {
                return;
            }
            _async3?.SetEnable(enable);
            _async2?.SetEnable(enable);
        }

        /// <summary>
        /// values pairs with serverIds by index. Per-item results for starting the write are
        /// returned now, and the final per-item errors arrive later in OnWriteComplete, keyed by
        /// client handle.
        /// </summary>
        public int[] AsyncWriteItems(int[] serverIds, object[] values, int transactionId, out int cancelId)
        {
            cancelId = 0;
            if (_itemMgt == null || (_async3 == null && _async2 == null) || serverIds.Length == 0)
            {
                return null;
            }
            var num = 0;
            IntPtr ppErrors;
            if (_async3 != null)
            {
                num = _async3.Write(serverIds.Length, serverIds, values, transactionId, out cancelId, out ppErrors);
            }
            else
            {
                num = _async2.Write(serverIds.Length, serverIds, values, transactionId, out cancelId, out ppErrors);
            }
            if (HRESULTS.Failed(num))
            {
                Marshal.ThrowExceptionForHR(num);
            }
            return ReadErrors(serverIds.Length, ppErrors);
        }

        /// <summary>
        /// Reads from cache or device according to source and converts the returned OPCITEMSTATE
        /// array; returns null for empty input or when no sync interface exists.
        /// </summary>
        public OPCItemValue[] SyncReadItems(OPCDATASOURCE source, int[] serverIds)
        {
            if (_itemMgt == null || (_sync2 == null && _sync == null) || serverIds.Length == 0)
            {
                return null;
            }
            var num = 0;
            IntPtr ppValues;
            IntPtr ppErrors;
            if (_sync2 != null)
            {
                num = _sync2.Read(source, serverIds.Length, serverIds, out ppValues, out ppErrors);
            }
            else
            {
                num = _sync.Read(source, serverIds.Length, serverIds, out ppValues, out ppErrors);
            }
            if (HRESULTS.Failed(num))
            {
                Marshal.ThrowExceptionForHR(num);
            }
            // ConvertToOpcItemValue frees both returned arrays.
            return ConvertToOpcItemValue(serverIds.Length, ppValues, ppErrors);
        }

        /// <summary>
        /// values pairs with serverIds by index. Any exception, including the one thrown for a
        /// failed overall HRESULT, is caught and becomes null, the same result as empty input, so
        /// callers cannot tell these cases apart by the return value.
        /// </summary>
        public int[] SyncWriteItems(int[] serverIds, object[] values)
        {
            if (_itemMgt == null || (_sync2 == null && _sync == null) || serverIds.Length == 0)
            {
                return null;
            }
            lock (_syncRoot)
            {
                try
                {
                    var num = 0;
                    IntPtr ppErrors;
                    if (_sync2 != null)
                    {
                        num = _sync2.Write(serverIds.Length, serverIds, values, out ppErrors);
                    }
                    else
                    {
                        num = _sync.Write(serverIds.Length, serverIds, values, out ppErrors);
                    }
                    if (HRESULTS.Failed(num))
                    {
                        Marshal.ThrowExceptionForHR(num);
                    }
                    return ReadErrors(serverIds.Length, ppErrors);
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// Checks items without adding them, passing false so that no blobs are requested. Unlike
        /// AddItems, the array goes through interop marshalling rather than the hand-built layout,
        /// and the results are read and freed by ReadOpcItemResults.
        /// </summary>
        public OPCItemResult[] ValidateItems(OPCItem[] items)
        {
            if (_itemMgt == null || items.Length == 0)
            {
                return null;
            }
            int num = _itemMgt.ValidateItems(items.Length, items, false, out IntPtr ppValidationResults, out IntPtr ppErrors);
            if (HRESULTS.Failed(num))
            {
                Marshal.ThrowExceptionForHR(num);
            }
            return ReadOpcItemResults(items.Length, ppValidationResults, ppErrors);
        }

        /// <summary>
        /// Server callback for data changes: callbacks for any other group handle are dropped, and
        /// the values are converted before DataChanged is raised.
        /// </summary>
        public void OnDataChange(int dwTransid, int hGroup, int hrMasterquality, int hrMastererror, int dwCount, int[] pClientIdItems, IntPtr pvValues, short[] pwQualities, long[] pftTimeStamps, int[] ppErrors)
        {
            if (ClientId != hGroup) return;
            var e = new DataChangeEventArgs(hGroup, dwTransid, hrMasterquality, hrMastererror, ConvertToOPCItemValue(pClientIdItems, pvValues, pwQualities, pftTimeStamps, ppErrors));
            OnDataChanged(e);
        }

        public void OnReadComplete(int dwTransid, int hGroup, int hrMasterquality, int hrMastererror, int dwCount,
            int[] pClientIdItems, IntPtr pvValues, short[] pwQualities, long[] pftTimeStamps, int[] ppErrors)
        {
            if (ClientId != hGroup) return;
            var e = new DataChangeEventArgs(hGroup, dwTransid, hrMasterquality, hrMastererror, ConvertToOPCItemValue(pClientIdItems, pvValues, pwQualities, pftTimeStamps, ppErrors));
            OnReadCompleted(e);
        }

        /// <summary>
        /// Builds a map from client handle to HRESULT out of the parallel arrays; a repeated client
        /// handle would make Add throw.
        /// </summary>
        public void OnWriteComplete(int dwTransid, int hGroup, int hrMastererr, int dwCount, int[] pClienthandles, int[] ppErrors)
        {
            if (ClientId != hGroup) return;
            Dictionary<int, int> keyValuePairs = new Dictionary<int, int>();
            for (int i = 0; i < dwCount; i++)
                keyValuePairs.Add(pClienthandles[i], ppErrors[i]);
            OnWriteCompleted(new WriteCompleteEventArgs(hGroup, dwTransid, hrMastererr, keyValuePairs));
        }

        /// <summary>
        /// Forwards cancel completions for this group only.
        /// </summary>
        public void OnCancelComplete(int dwTransid, int hGroup)
        {
            if (ClientId != hGroup) return;
            OnCancelCompleted(new CompleteEventArgs(hGroup, dwTransid));
        }

        /// <summary>
        /// Converts the callback arrays, which are parallel by index. VARIANTs are stepped by
        /// Helper.VariantSize, so on 64-bit processes item 2 starts 48 bytes in. FILETIME stamps
        /// are read as UTC and shown in local time, and values are copied with
        /// GetObjectForNativeVariant; nothing is freed here.
        /// </summary>
        public static OPCItemValue[] ConvertToOPCItemValue(int[] clientIds,
            IntPtr values,
            short[] qualities,
            long[] timeStamps,
            int[] errors)
        {
            var results = new OPCItemValue[qualities.Length];
            var variantIndex = 0;
            for (int i = 0; i < clientIds.Length; i++)
            {
                results[i] = new OPCItemValue
                {
                    ClientId = clientIds[i],
                    Timestamp = DateTime.FromFileTimeUtc(timeStamps[i]).ToLocalTime(),
                    Quality = qualities[i],
                    Value = Marshal.GetObjectForNativeVariant(values + variantIndex),
                    Error = errors[i]
                };
                variantIndex += Helper.VariantSize;
            }
            return results;
        }

        /// <summary>
        /// Parses OPCITEMSTATE records: client handle at offset 0, FILETIME at 4, quality at 12
        /// with 2 reserved bytes after it, and the VARIANT at 16. Each record is therefore 16 +
        /// VariantSize bytes, which is 40 on 64-bit processes. Each VARIANT is copied and then
        /// cleared, and both arrays are freed in finally.
        /// </summary>
        public static OPCItemValue[] ConvertToOpcItemValue(int length, IntPtr dataPtr, IntPtr errorsPtr)
        {
            int dataIndex;
            OPCItemValue[] results;
            try
            {
                dataIndex = 0;

                results = new OPCItemValue[length];
                for (int i = 0; i < length; i++)
                {
                    results[i] = new OPCItemValue();
                    results[i].ClientId = Marshal.ReadInt32(dataPtr, dataIndex);
                    dataIndex += 4;
                    long timestamp = Marshal.ReadInt64(dataPtr, dataIndex);
                    results[i].Timestamp = DateTime.FromFileTimeUtc(timestamp).ToLocalTime();
                    dataIndex += 8;
                    results[i].Quality = Marshal.ReadInt16(dataPtr, dataIndex);
                    // Skips the 2-byte quality and its 2 reserved bytes so that the VARIANT read
                    // starts at offset 16.
                    dataIndex += 4;
                    IntPtr ptr = new IntPtr(dataPtr.ToInt64() + dataIndex);
                    if (ptr != IntPtr.Zero)
                    {
                        results[i].Value = Marshal.GetObjectForNativeVariant(ptr);
                        // Clearing releases memory the VARIANT owns, such as a string, before the
                        // block that contains it is freed.
                        Helper.VariantClear(ptr);
                    }
                    dataIndex += Helper.VariantSize;
                    results[i].Error = Marshal.ReadInt32(errorsPtr, i * 4);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(dataPtr);
                Marshal.FreeCoTaskMem(errorsPtr);
            }
            return results;
        }

        /// <summary>
        /// Unadvise failures are swallowed so that the connection point is still released. _itemMgt
        /// is released and set to null in finally, which also makes every method that tests it
        /// return early afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_itemMgt != null)
            {
                try
                {
                    _connectionPoint?.Unadvise(_asyncCookie);
                }
                catch (Exception) { }
                finally
                {
                    if (_connectionPoint != null)
                    {
                        Marshal.ReleaseComObject(_connectionPoint);
                        _connectionPoint = null;
                    }
                }
                try
                {
                    Marshal.ReleaseComObject(_itemMgt);
                }
                finally
                {
                    _itemMgt = null;
                }
            }
            _grpState2 = null;
            _async3 = null;
            _sync2 = null;
            _pIConnectionPointContainer = null;
        }
    }
}
