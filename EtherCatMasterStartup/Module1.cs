/*
 * Gives a mixed native and managed EtherCAT master its low-level glue. Static wrappers build one
 * EtherCAT datagram in a port buffer slot, send it and wait for its working counter, and helpers
 * read object entries, free adapter lists, write the Ethernet header and copy native bytes into
 * managed arrays. A timer callback turns a native parameter back into the nSOEM object and runs
 * its cycle. The rest is module start-up and shutdown: a GCHandle-held message string naming the
 * failing stage, a reference-counted lock, and exit-function tables kept as encoded pointers and
 * grown under that lock. The Progress fields, entered, uninitializing and the jy counter are the
 * state shared by initializeLanguageSupport, cleanup and onDomainUnload.
 */
using a;
using b;
using std;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these static fields at one address for its whole
    /// lifetime, so native code can hold a pointer to it. Each Progress field is put back to
    /// NotStarted by its reset method below.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress initializedVtables;

    /// <summary>
    /// Set to 1 by the first onDomainUnload call through Interlocked.Exchange; later calls see 1
    /// and skip the exit work until resetUninitializing clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializing;

    [FixedAddressValueType]
    internal static Progress initializedNative;

    /// <summary>
    /// While this is zero, onDomainUnload does nothing at all.
    /// </summary>
    [FixedAddressValueType]
    internal static int entered;

    [FixedAddressValueType]
    internal static Progress initializedPerProcess;

    [FixedAddressValueType]
    internal static bool initializedNativeFromConstructor;

    [FixedAddressValueType]
    internal static Progress initializedPerAppDomain;

    /// <summary>
    /// End of the per-domain exit table, held only as an EncodePointer result; begin equal to end
    /// means the table is empty.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value read by getLockHandle; null means there is no handle to return.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void* lockHandle;

    /// <summary>
    /// Number of initializeLock calls not yet matched by releaseLock; reset to 0 when
    /// addLockReference creates a fresh lock object.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Capacity counted in 4-byte entries, not bytes; _initatexit_app_domain starts it at 32 for a
    /// 128-byte block.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Begin of the per-domain exit table, also stored encoded; it must go through DecodePointer
    /// before use.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// DecodePointer and EncodePointer are used by _atexit_helper and the table initializers so the
    /// exit-table pointers are kept only in encoded form.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public unsafe static extern void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public unsafe static extern void* EncodePointer(void* _Ptr);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int strcpy_s(sbyte* p0, uint p1, sbyte* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void pcap_close(pcap* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern pcap* pcap_open(sbyte* p0, int p1, int p2, int p3, pcap_rmtauth* p4, sbyte* p5);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int pcap_sendpacket(pcap* p0, byte* p1, int p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __ExceptionPtrDestroy(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal unsafe static extern void delete(void* p0, uint p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern ushort ntohs(ushort p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void __ExceptionPtrCopy(void* p0, void* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern ushort htons(ushort p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void deleteArray(void* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int pcap_next_ex(pcap* p0, pcap_pkthdr** p1, byte** p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern uint timeEndPeriod(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal unsafe static extern void* allocate(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void Sleep(uint p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void delete(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern HINSTANCE__* GetModuleHandleA(sbyte* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int wcscat_s(char* p0, uint p1, char* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern uint GetSystemDirectoryW(char* p0, uint p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int QueryPerformanceCounter(_LARGE_INTEGER* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal static extern uint SleepEx(uint p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal unsafe static extern int QueryPerformanceFrequency(_LARGE_INTEGER* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* malloc(uint p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void free(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int pcap_findalldevs(pcap_if** p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern _iobuf* __acrt_iob_func(uint p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void pcap_freealldevs(pcap_if* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void* _getFiberPtrId();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _cexit();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void __security_init_cookie();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Takes a buffer index from the port, builds the datagram in that slot's buffer, sends it and
    /// waits up to timeout for the reply. Slots are 1518 bytes apart starting at offset 25972 of
    /// the port, so index 2 uses port + 3036 + 25972 = port + 29008. The slot status is set to 0
    /// whether or not a reply arrived, and the working counter from ecx_srconfirm is returned.
    /// </summary>
    internal unsafe static int ecx_BWR(ecx_portt* port, ushort ADP, ushort ADO, ushort length, void* data, int timeout)
    {
        // The same byte index goes to ecx_setupdatagram and ecx_srconfirm, so the request and the
        // wait use one slot.
        byte index = (byte)ecx_getindex(port);
        ecx_setupdatagram(port, (void*)((nint)port + index * 1518 + 25972), (byte)8, index, ADP, ADO, length, data);
        int wkc = ecx_srconfirm(port, (int)index, timeout);
        ecx_setbufstat(port, (int)index, 0);
        return wkc;
    }

    /// <summary>
    /// Same slot, send and status sequence as ecx_BWR, with command code 2 in place of 8; ADP and
    /// ADO pass through unchanged.
    /// </summary>
    internal unsafe static int ecx_APWR(ecx_portt* port, ushort ADP, ushort ADO, ushort length, void* data, int timeout)
    {
        byte index = (byte)ecx_getindex(port);
        ecx_setupdatagram(port, (void*)((nint)port + index * 1518 + 25972), (byte)2, index, ADP, ADO, length, data);
        int wkc = ecx_srconfirm(port, (int)index, timeout);
        ecx_setbufstat(port, (int)index, 0);
        return wkc;
    }

    /// <summary>
    /// Same sequence as ecx_BWR with command code 5.
    /// </summary>
    internal unsafe static int ecx_FPWR(ecx_portt* port, ushort ADP, ushort ADO, ushort length, void* data, int timeout)
    {
        byte index = (byte)ecx_getindex(port);
        ecx_setupdatagram(port, (void*)((nint)port + index * 1518 + 25972), (byte)5, index, ADP, ADO, length, data);
        int wkc = ecx_srconfirm(port, (int)index, timeout);
        ecx_setbufstat(port, (int)index, 0);
        return wkc;
    }

    /// <summary>
    /// The 32-bit logical address is split across the two 16-bit address fields, low half as ADP
    /// and high half as ADO: LogAdr 0x00012000 gives ADP 0x2000 and ADO 0x0001.
    /// </summary>
    internal unsafe static int ecx_LWR(ecx_portt* port, uint LogAdr, ushort length, void* data, int timeout)
    {
        byte index = (byte)ecx_getindex(port);
        ecx_setupdatagram(port, (void*)((nint)port + index * 1518 + 25972), (byte)11, index, (ushort)LogAdr, (ushort)(LogAdr >> 16), length, data);
        int wkc = ecx_srconfirm(port, (int)index, timeout);
        ecx_setbufstat(port, (int)index, 0);
        return wkc;
    }

    /// <summary>
    /// Reads every subindex of Item with one ecx_readOEsingle call each and returns only the result
    /// of the last call.
    /// </summary>
    internal unsafe static int ecx_readOE(ecx_contextt* context, ushort Item, ec_ODlistt* pODlist, ec_OElistt* pOElist)
    {
        *(short*)pOElist = 0;
        ushort SubCount = 0;
        int result;
        // The maximum subindex is one byte at offset 5124 + Item in the object list. Because the
        // loop is do-while with <=, a maximum of 0 still reads subindex 0 once, and a maximum of 3
        // reads 0, 1, 2 and 3.
        ushort maxSub = *(byte*)((nint)pODlist + Item + 5124);
        do
        {
            result = ecx_readOEsingle(context, Item, (byte)SubCount, pODlist, pOElist);
            SubCount += 1;
        }
        while ((uint)SubCount <= maxSub);
        return result;
    }

    /// <summary>
    /// Copies at most _Count characters into a 41-byte name buffer. strncpy_s terminates the copy,
    /// and when the text does not fit it returns nonzero and leaves the destination empty.
    /// </summary>
    internal unsafe static int copyNameLimited(a.x* _Destination, sbyte* _Source, uint _Count)
    {
        return strncpy_s((sbyte*)_Destination, 41u, _Source, _Count);
    }

    /// <summary>
    /// Same 41-byte limit as copyNameLimited but copies the whole source; a source of 41 or more
    /// characters makes strcpy_s fail.
    /// </summary>
    internal unsafe static int copyName(a.x* _Destination, sbyte* _Source)
    {
        return strcpy_s((sbyte*)_Destination, 41u, _Source);
    }

    /// <summary>
    /// Stores the hook pointer at offset 76 of the context and returns 1 in every case, including a
    /// null hook.
    /// </summary>
    internal unsafe static int ecx_FOEdefinehook(ecx_contextt* context, void* hook)
    {
        *(void**)((nint)context + 76) = hook;
        return 1;
    }

    internal unsafe static ec_adapter* ec_find_adapters()
    {
        return oshw_find_adapters();
    }

    internal unsafe static void ec_free_adapters(ec_adapter* adapter)
    {
        oshw_free_adapters(adapter);
    }

    /// <summary>
    /// The port pointer is the context's first field, so one dereference of the context reaches it.
    /// </summary>
    internal unsafe static int ecx_init(ecx_contextt* context, sbyte* ifname)
    {
        return ecx_setupnic(*(ecx_portt**)context, ifname, 0);
    }

    internal unsafe static void ecx_close(ecx_contextt* context)
    {
        ecx_closenic(*(ecx_portt**)context);
    }

    /// <summary>
    /// Steps the mailbox counter through 1 to 7: 3 gives 4, and 7 gives 8, which is above 7, so the
    /// result is 1 rather than 8 or 0.
    /// </summary>
    internal static byte ec_nextmbxcnt(byte cnt)
    {
        cnt += 1;
        byte result;
        if (cnt <= 7)
        {
            result = cnt;
        }
        else
        {
            result = 1;
        }
        cnt = result;
        return cnt;
    }

    /// <summary>
    /// Group 0 is used here, as in ecx_receive_processdata.
    /// </summary>
    internal unsafe static int ecx_send_processdata(ecx_contextt* context)
    {
        return ecx_send_processdata_group(context, 0);
    }

    internal unsafe static int ecx_receive_processdata(ecx_contextt* context, int timeout)
    {
        return ecx_receive_processdata_group(context, 0, timeout);
    }

    /// <summary>
    /// Passes 1000 to write_watchdog_registers; ec_watchdog_time_disable uses the same call with 0.
    /// </summary>
    internal static int ec_watchdog_time_enable()
    {
        return write_watchdog_registers(1000);
    }

    internal static int ec_watchdog_time_disable()
    {
        return write_watchdog_registers(0);
    }

    internal unsafe static void destroyExceptionPtr(exception_ptr* self)
    {
        __ExceptionPtrDestroy((void*)self);
    }

    /// <summary>
    /// Copies _Rhs into self through __ExceptionPtrCopy and returns self so assignments can be
    /// chained.
    /// </summary>
    [SpecialName]
    internal unsafe static exception_ptr* assignExceptionPtr(exception_ptr* self, exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    /// <summary>
    /// Fills the 14-byte Ethernet header at p, each 16-bit word put in network order by htons. The
    /// destination is FF:FF:FF:FF:FF:FF from three 65535 words, the source is 01:01:01:01:01:01
    /// from three 257 (0x0101) words, and 34980 is 0x88A4, the EtherCAT EtherType. The caller must
    /// supply at least 14 writable bytes.
    /// </summary>
    internal unsafe static void ec_setupheader(void* p)
    {
        *(short*)p = (short)htons(65535);
        *(short*)((nint)p + 2) = (short)htons(65535);
        *(short*)((nint)p + 4) = (short)htons(65535);
        *(short*)((nint)p + 6) = (short)htons(257);
        *(short*)((nint)p + 8) = (short)htons(257);
        *(short*)((nint)p + 10) = (short)htons(257);
        *(short*)((nint)p + 12) = (short)htons(34980);
    }

    /// <summary>
    /// A null src still yields an array of the requested length, left all zero. A length of 0 gives
    /// an empty array, and a negative length makes the allocation throw before src is read.
    /// </summary>
    internal unsafe static byte[] copyToManagedArray(void* src, int length)
    {
        int i;
        byte[] dest;
        dest = new byte[length];
        if (0 != (nint)src)
        {
            i = 0;
            if (0 < length)
            {
                do
                {
                    dest[i] = *(byte*)(i + (nint)src);
                    i = i + 1;
                }
                while (i < length);
            }
        }
        return dest;
    }

    /// <summary>
    /// lpParameter must be the IntPtr form of a GCHandle to an nSOEM object, rebuilt here with
    /// GCHandle.FromIntPtr. The handle is not freed here, so it has to stay valid for as long as
    /// the callback can run. TimerOrWaitFired is ignored.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    internal unsafe static void timerCallback(void* lpParameter, byte TimerOrWaitFired)
    {
        nSOEM.nSOEM target;
        IntPtr value = new IntPtr(lpParameter);
        GCHandle handle = GCHandle.FromIntPtr(value);
        target = (global::nSOEM.nSOEM)handle.Target;
        // Every exception from cycle is caught and dropped, including the corrupted-state ones
        // that the attribute lets this method see, so none leaves the callback.
        try
        {
            // Once shutdownRequest is set the cycle is skipped, but the callback still returns
            // normally.
            if (!target.shutdownRequest)
            {
                target.cycle();
            }
        }
        catch when (true)
        {
        }
    }

    /// <summary>
    /// The capacity given to wcscat_s is 512 wide characters; the append fails if the joined string
    /// plus its terminator would exceed that.
    /// </summary>
    internal unsafe static int appendWidePath(fn* _Destination, char* _Source)
    {
        return wcscat_s((char*)_Destination, 512u, _Source);
    }

    /// <summary>
    /// Converts microseconds to whole milliseconds by truncation: 1500 sleeps 1 ms, and anything
    /// under 1000 calls SleepEx with 0, which only gives up the rest of the time slice. The wait is
    /// not alertable and the result is always 1.
    /// </summary>
    internal static int osal_usleep(uint usec)
    {
        SleepEx(usec / 1000u, 0);
        return 1;
    }

    internal static ushort oshw_htons(ushort host)
    {
        return htons(host);
    }

    internal static ushort oshw_ntohs(ushort network)
    {
        return ntohs(network);
    }

    /// <summary>
    /// Walks a singly linked list whose next pointer sits at offset 256 in each node. Each next
    /// pointer is read before its node is freed, since the node's memory cannot be read afterwards.
    /// A null head does nothing.
    /// </summary>
    internal unsafe static void oshw_free_adapters(ec_adapter* adapter)
    {
        if (adapter != null)
        {
            ec_adapter* next = *(ec_adapter**)((nint)adapter + 256);
            free((void*)adapter);
            if (next != null)
            {
                do
                {
                    adapter = next;
                    next = *(ec_adapter**)((nint)next + 256);
                    free((void*)adapter);
                }
                while (next != null);
            }
        }
    }

    /// <summary>
    /// Same as copyNameLimited but into a 128-byte description buffer.
    /// </summary>
    internal unsafe static int copyDescriptionLimited(gk* _Destination, sbyte* _Source, uint _Count)
    {
        return strncpy_s((sbyte*)_Destination, 128u, _Source, _Count);
    }

    internal static void throwNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void throwModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void throwModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Handlers added here run through ModuleUninitializer; registerUnloadEvents adds
    /// onDomainUnload this way.
    /// </summary>
    internal static void registerUninitializeHandler(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Reads the native GUID layout: a 32-bit Data1 at offset 0, 16-bit Data2 and Data3 at offsets
    /// 4 and 6, then the eight Data4 bytes at offsets 8 to 15, each in host byte order.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static Guid toGuid(_GUID* guid)
    {
        Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
        return result;
    }

    /// <summary>
    /// True only when __scrt_native_dllmain_reason is above 1; for 0 or 1 the result is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        int safe;
        if (__scrt_native_dllmain_reason > 1u)
        {
            safe = 1;
        }
        else
        {
            safe = 0;
        }
        return safe != 0;
    }

    /// <summary>
    /// Ignores cookie, passes a boxed int to GC.KeepAlive and returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static int keepAliveCallback(void* cookie)
    {
        GC.KeepAlive((object)2147483647);
        return 0;
    }

    /// <summary>
    /// True when ly() holds while jx is false, or when lz() holds while ke is false and the native
    /// startup state is still uninitialized; every other combination gives false.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool isModuleTransitioning()
    {
        int transitioning;
        if ((ly() && !jx) || (lz() && !ke && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized))
        {
            transitioning = 1;
        }
        else
        {
            transitioning = 0;
        }
        return (byte)transitioning != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool loaderLockFixEnabled()
    {
        return jv;
    }

    /// <summary>
    /// Each reset method returns one piece of start-up state to its initial value, so a later
    /// initialization pass starts from NotStarted, false or 0.
    /// </summary>
    internal static void resetEntered()
    {
        entered = 0;
    }

    internal static void resetUninitializing()
    {
        uninitializing = 0;
    }

    internal static void resetInitializedNativeFromConstructor()
    {
        initializedNativeFromConstructor = false;
    }

    internal static void resetInitializedPerAppDomain()
    {
        initializedPerAppDomain = Progress.NotStarted;
    }

    internal static void resetInitializedPerProcess()
    {
        initializedPerProcess = Progress.NotStarted;
    }

    internal static void resetInitializedVtables()
    {
        initializedVtables = Progress.NotStarted;
    }

    internal static void resetInitializedNative()
    {
        initializedNative = Progress.NotStarted;
    }

    /// <summary>
    /// The message is replaced before mc runs, so a failure from this point on is reported with the
    /// default-domain text.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static void initializeDefaultDomain(LanguageSupport* self)
    {
        setHandleString((gx*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        mc();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void registerUnloadEvents(LanguageSupport* self)
    {
        // Sets the unload-registration message first, so a failure while adding onDomainUnload
        // reports this stage.
        setHandleString((gx*)self, "The C++ module failed to load during registration for the unload events.\n");
        registerUninitializeHandler(new EventHandler(onDomainUnload));
    }

    [SecurityCritical]
    internal static void appExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the domain exit functions and then clears jx. Only when kb is set does it also call
    /// _cexit, return the native startup state to uninitialized and clear kb; ke is cleared either
    /// way. cookie is unused and the result is always 0.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int domainExitCallback(void* cookie)
    {
        _exit_callback();
        jx = false;
        if (kb)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            kb = false;
        }
        ke = false;
        return 0;
    }

    /// <summary>
    /// Runs at most once while entered is nonzero: Interlocked.Exchange lets only the caller that
    /// moves uninitializing from 0 to 1 go on. The jy decrement happens before appExitCallback, but
    /// mt runs only afterwards and only when that decrement reached zero.
    /// </summary>
    [PrePrepareMethod]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void onDomainUnload(object A_0, EventArgs A_1)
    {
        if (entered != 0 && Interlocked.Exchange(ref uninitializing, 1) == 0)
        {
            bool dec = Interlocked.Decrement(ref jy) == 0;
            appExitCallback();
            if (dec)
            {
                mt();
            }
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void cleanup(LanguageSupport* self, Exception innerException)
    {
        try
        {
            // Undoes the increment made in initializeLanguageSupport with the same decrement,
            // exit-callback and mt sequence as onDomainUnload. Any exception from it is rethrown
            // as a nested module load exception carrying both innerException and the new
            // exception; a non-CLS throw passes null as the nested one.
            bool dec = Interlocked.Decrement(ref jy) == 0;
            appExitCallback();
            if (dec)
            {
                mt();
            }
        }
        catch (Exception exception)
        {
            throwNestedModuleLoadException(innerException, exception);
        }
        catch
        {
            throwNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates a GCHandle with no target into the object's first field; setHandleString and
    /// getHandleString need this to have run, and destroyLanguageSupport frees it.
    /// </summary>
    [SecurityCritical]
    internal unsafe static LanguageSupport* constructLanguageSupport(LanguageSupport* self)
    {
        allocHandle((gx*)self);
        return self;
    }

    [SecurityCritical]
    internal unsafe static void destroyLanguageSupport(LanguageSupport* self)
    {
        freeHandle((gx*)self);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void initializeLanguageSupport(LanguageSupport* self)
    {
        // Records whether jy was incremented, so a failure before the increment skips cleanup and
        // the counter stays balanced.
        bool incrementHasBeenCalled = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            setHandleString((gx*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment sits in the finally block of an empty try inside a constrained
                // region, so an asynchronous abort cannot land between the increment and setting
                // the flag.
                Interlocked.Increment(ref jy);
                incrementHasBeenCalled = true;
            }
            // If this throws, the failure is reported with the handle string's current message,
            // which may have been replaced by a later stage.
            mq(self);
        }
        catch (Exception exception)
        {
            if (incrementHasBeenCalled)
            {
                cleanup(self, exception);
            }
            // cleanup runs first; if it throws, its nested module load exception takes the place
            // of this one.
            throwModuleLoadException(getHandleString((gx*)self), exception);
        }
        catch
        {
            if (incrementHasBeenCalled)
            {
                cleanup(self, null);
            }
            throwModuleLoadException(getHandleString((gx*)self), null);
        }
    }

    /// <summary>
    /// Rebuilds the GCHandle from the integer in the object's first field and returns its target as
    /// a string; allocHandle must have run first.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static string getHandleString(gx* self)
    {
        IntPtr value = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)value;
        return (string)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static gx* setHandleString(gx* self, string value)
    {
        IntPtr value2 = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)value2;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// After Free the stored value is zeroed, so this object no longer refers to the released
    /// handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void freeHandle(gx* self)
    {
        IntPtr value = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)value;
        handle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target; setHandleString fills in the target later.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static gx* allocHandle(gx* self)
    {
        IntPtr val = (IntPtr)GCHandle.Alloc(null);
        *(void**)self = val.ToPointer();
        return self;
    }

    /// <summary>
    /// Forwards to the overload that takes a uint count, reinterpreting count as unsigned.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal unsafe static void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (uint)count, destructor);
    }

    /// <summary>
    /// Returns the boxed GCHandle when lockHandle is set and null otherwise; callers must unbox it
    /// to use the handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ValueType getLockHandle()
    {
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    /// <summary>
    /// lockHandle is cleared first, and the new object is then passed to ng.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void setLockObject(object value)
    {
        lockHandle = null;
        ng(value);
    }

    /// <summary>
    /// True when nh() returns an object; enterLock and exitLock use Monitor on that same object.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool lockExists()
    {
        int exists;
        if (nh() == null)
        {
            exists = 0;
        }
        else
        {
            exists = 1;
        }
        return (byte)exists != 0;
    }

    /// <summary>
    /// The first reference, or the first after the count fell to zero, creates a new lock object
    /// and restarts the count at 0 before incrementing, so a new lock always starts with a count of
    /// 1.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void addLockReference()
    {
        if (!lockExists())
        {
            setLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount++;
    }

    /// <summary>
    /// Each call must match an earlier addLockReference; ni runs when the count reaches 0.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void removeLockReference()
    {
        lockRefCount--;
        if (lockRefCount == 0)
        {
            ni();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void enterLock()
    {
        Monitor.Enter(nh());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void exitLock()
    {
        Monitor.Exit(nh());
    }

    /// <summary>
    /// Returns false without blocking when no lock object exists; otherwise it blocks in
    /// Monitor.Enter and returns true. Each true result needs a matching tryExitLock on the same
    /// thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool tryEnterLock()
    {
        bool bLocked = false;
        if (lockExists())
        {
            enterLock();
            bLocked = true;
        }
        return bLocked;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool tryExitLock()
    {
        bool bLocked = false;
        if (lockExists())
        {
            exitLock();
            bLocked = true;
        }
        return bLocked;
    }

    /// <summary>
    /// Adds a reference, creating the lock if needed, and reports whether a lock now exists;
    /// releaseLock undoes one reference.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool initializeLock()
    {
        addLockReference();
        return lockExists();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void releaseLock()
    {
        removeLockReference();
    }

    /// <summary>
    /// Appends func to an exit-function table whose encoded begin and end pointers and capacity are
    /// passed by address. Returns 0 only when func was stored. A null func, no lock, or allocation
    /// failure on both growth attempts gives -1 and leaves the stored pointers as they were.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        delegate*<void> added = null;
        if (func == null)
        {
            return -1;
        }
        if (tryEnterLock())
        {
            try
            {
                try
                {
                    delegate*<void>* onexitbegin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                    delegate*<void>* onexitend = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                    // Bytes in use; entries are 4 bytes, so sizb4 >>> 2 is the entry count.
                    int sizb4 = (int)((nint)onexitend - (nint)onexitbegin);
                    // Grows when the used count exceeds capacity minus one. With capacity 32, 31
                    // used entries leave room for the new one, while 32 used entries trigger
                    // growth first.
                    if (*__pexit_list_size - 1u < (uint)(sizb4 >>> 2))
                    {
                        try
                        {
                            // Adds the current byte size again, but never more than 2048 bytes,
                            // and raises capacity by the matching entry count. Capacity 32 goes
                            // from 128 to 256 bytes and capacity 64; capacity 1000 goes from 4000
                            // to 6048 bytes and capacity 1512.
                            uint orig_size = *__pexit_list_size * 4u;
                            uint grow_size;
                            if (orig_size < 2048u)
                            {
                                grow_size = orig_size;
                            }
                            else
                            {
                                grow_size = 2048u;
                            }
                            IntPtr newBlock = Marshal.ReAllocHGlobal(new IntPtr((void*)onexitbegin), new IntPtr((int)(orig_size + grow_size)));
                            // The end pointer is rebuilt from the saved byte offset, because the
                            // block may have moved.
                            onexitend = (delegate*<void>*)((nint)newBlock.ToPointer() + sizb4);
                            onexitbegin = (delegate*<void>*)newBlock.ToPointer();
                            uint listSize = *__pexit_list_size;
                            uint increment;
                            if (512u < listSize)
                            {
                                increment = 512u;
                            }
                            else
                            {
                                increment = listSize;
                            }
                            *__pexit_list_size = listSize + increment;
                        }
                        catch (OutOfMemoryException)
                        {
                            // If the doubling fails, a smaller growth of 16 bytes beyond the
                            // current capacity is tried before giving up.
                            IntPtr newBlock = Marshal.ReAllocHGlobal(new IntPtr((void*)onexitbegin), new IntPtr((int)(*__pexit_list_size * 4u + 16u)));
                            // Same rebasing of the end pointer, using its distance from the old
                            // begin.
                            onexitend = (delegate*<void>*)((nint)newBlock.ToPointer() - (nint)onexitbegin + (nint)onexitend);
                            onexitbegin = (delegate*<void>*)newBlock.ToPointer();
                            *__pexit_list_size += 4u;
                        }
                    }
                    *onexitend = func;
                    // func was written at the old end; end now moves by one 4-byte entry, and both
                    // pointers are then encoded and written back.
                    onexitend = (delegate*<void>*)((nint)onexitend + 4);
                    added = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer((void*)onexitbegin);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer((void*)onexitend);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                // The lock is released even when growth or the store threw.
                tryExitLock();
            }
            // added is set only after the store, so it separates success from a swallowed
            // OutOfMemoryException.
            if (added != null)
            {
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Creates a 128-byte table for 32 entries and points both encoded begin and end at it, meaning
    /// empty. Returns 1 when a lock exists, otherwise 0 without allocating.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        if (initializeLock() == true)
        {
            IntPtr onexit_table = Marshal.AllocHGlobal(128);
            ko = (delegate*<void>*)EncodePointer(onexit_table.ToPointer());
            ks = ko;
            kp = 32u;
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Same table setup as _initatexit_m for the per-domain fields, but it returns 1 even when no
    /// lock exists and nothing was allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        if (initializeLock() == true)
        {
            IntPtr onexit_table_appdomain = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(onexit_table_appdomain.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle getThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer's value as a method metadata token, resolves it in this module and
    /// returns that method's native entry point; a token not found in this module makes
    /// ResolveMethodHandle throw.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static delegate*<void*> resolveFunctionPointer(delegate*<void*> methodToken)
    {
        IntPtr functionPointer = getThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
