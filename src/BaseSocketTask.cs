/*
 * Sends one framed request over a non-blocking TCP socket and collects a counted batch of framed
 * reply packages, driven by repeated calls to Update. Init builds the outgoing frame and starts
 * address resolution, either by parsing an IP literal or by an asynchronous DNS lookup whose
 * callback fills ipEndPoint, and connect then starts the connection. Each Update checks the
 * timeout of the current phase, sends at most one chunk and reads whatever reply bytes are
 * available, moving currentStatus from NOT_CONNECT through SEND and RECV to FINISH. Every outcome
 * goes through resultCallback, which restarts the attempt for connect, send, receive and DNS
 * failures while attempts remain, and otherwise passes the code and received bodies to the Lua
 * callback. Update returns true while the task is still running and false once a result has been
 * delivered.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;
using LuaInterface;

public class BaseSocketTask
{
    /// <summary>
    /// Result codes passed to the Lua callback as its first argument; only the DNS, connect, send
    /// and receive failure codes can trigger a retry.
    /// </summary>
    public const int SL_LOCAL_NETWORK_OK = 10001;
    public const int SL_LOCAL_NETWORK_LOGIC_ERROR = 10002;

    public const int SL_LOCAL_NETWORK_DNS_FAIL = 10010;
    public const int SL_LOCAL_NETWORK_CONNECT_FAIL = 10011;
    public const int SL_LOCAL_NETWORK_CONNECT_TIMEOUT = 10012;
    public const int SL_LOCAL_NETWORK_SEND_FAIL = 10013;
    public const int SL_LOCAL_NETWORK_SEND_TIMEOUT = 10014;
    public const int SL_LOCAL_NETWORK_NOT_REACHABLE = 10015;
    public const int SL_LOCAL_NETWORK_RECV_FAIL = 10021;
    public const int SL_LOCAL_NETWORK_RECV_TIMEOUT = 10022;
    public const int SL_LOCAL_NETWORK_DATA_INVALID = 10023;

    /// <summary>
    /// At most this many bytes are handed to Send per Update call.
    /// </summary>
    const int SOCKET_TASK_SEND_CHUNK = 2048;
    /// <summary>
    /// Upper bound on one reply body's declared length; larger or non-positive lengths are reported
    /// as DATA_INVALID.
    /// </summary>
    const int SOCKET_TASK_MAX_REVC_SIZE = 64 * 1024;		//	64kb

    /// <summary>
    /// Counts failures across the whole task and is never reset, so RetryMax limits the total
    /// number of attempts, including the first.
    /// </summary>
    int retryCount = 0;
    int retryMax = 3;
    /// <summary>
    /// Timeouts are in seconds and are compared against Time.realtimeSinceStartup, so they are
    /// unaffected by Time.timeScale.
    /// </summary>
    float timeOutConnect = 3.0f;
    float timeOutSend = 10.0f;
    float timeOutReceive = 15.0f;

    // connection info
    string hostName;
    int port;
    LuaFunction luaCallbackFunc;

    // send package data
    IPEndPoint ipEndPoint = null;
    /// <summary>
    /// Frame built by Init; a null value means Init never got that far, and both retry and Update
    /// treat that as nothing to do.
    /// </summary>
    byte[] sendData = null;
    /// <summary>
    /// Bytes of sendData already accepted by the socket; Send's return value advances it, so
    /// partial sends are resumed.
    /// </summary>
    int sendPosition = 0;

    // recv package data
    byte totalPackageCount = 0;
    /// <summary>
    /// Reassembly state for one reply package, kept across Update calls so a header or body can
    /// arrive over several reads.
    /// </summary>
    class RecvPackage
    {
        /// <summary>
        /// Counts down from 4 as header bytes arrive.
        /// </summary>
        public int headerBytesToRecv = 4;
        public byte[] recvHeaderData = new byte[4];
        /// <summary>
        /// Stays -1 until the 4-byte header is complete, then holds the body bytes still missing.
        /// </summary>
        public int bodyBytesToRecv = -1;
        public byte[] recvBodyData = null;
    }
    /// <summary>
    /// Package currently being read; null between packages.
    /// </summary>
    RecvPackage receivingPackage = null;
    /// <summary>
    /// Completed packages in arrival order; index 0 becomes the callback's second argument.
    /// </summary>
    List<RecvPackage> recvPackages = new List<RecvPackage>();

    // socket connection
    Socket socket = null;
    /// <summary>
    /// Start time of the current phase (DNS, connect, send or receive); each phase change resets it
    /// so each timeout measures only its own phase.
    /// </summary>
    float statusStartTick = 0.0f;
    enum SocketTaskStatus
    {
        NOT_CONNECT,
        SEND,
        RECV,
        FINISH,
        CLOSED
    }
    SocketTaskStatus currentStatus = SocketTaskStatus.NOT_CONNECT;


    public int RetryMax
    {
        get { return retryMax; }
        set { retryMax = value; }
    }

    public float TimeOutConnect
    {
        get { return timeOutConnect; }
        set { timeOutConnect = value; }
    }

    public float TimeOutSend
    {
        get { return timeOutSend; }
        set { timeOutSend = value; }
    }

    public float TimeOutReceive
    {
        get { return timeOutReceive; }
        set { timeOutReceive = value; }
    }

    /// <summary>
    /// Starts a fresh attempt, returning true only when one is under way. The resolved ipEndPoint
    /// is kept, so a retry after a successful lookup reconnects without resolving again. With
    /// RetryMax 3, the first failure makes retryCount 1 and the second makes it 2, and both retry;
    /// the third makes it 3 and gives up, for three attempts in total.
    /// </summary>
    bool retry()
    {
        if (sendData == null)
        {
            return false;
        }
        retryCount++;
        if (retryCount >= RetryMax)
        {
            return false;
        }
        // Close sets CLOSED; the reset below puts the state back to NOT_CONNECT so Update keeps
        // running.
        Close();

        sendPosition = 0;
        totalPackageCount = 0;
        receivingPackage = null;
        recvPackages.Clear();
        statusStartTick = 0.0f;
        currentStatus = SocketTaskStatus.NOT_CONNECT;
        if (startDNS())
        {
            if(ipEndPoint != null)
            {
                return connect();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when a retry has started; on any other path the Lua callback is invoked
    /// and false is returned, which Update and Init pass on to their caller. NOT_REACHABLE,
    /// LOGIC_ERROR, DATA_INVALID and OK are never retried.
    /// </summary>
    bool resultCallback(int localNetworkResultCode)
    {
        if (localNetworkResultCode == SL_LOCAL_NETWORK_DNS_FAIL
            || localNetworkResultCode == SL_LOCAL_NETWORK_CONNECT_FAIL
            || localNetworkResultCode == SL_LOCAL_NETWORK_CONNECT_TIMEOUT
            || localNetworkResultCode == SL_LOCAL_NETWORK_SEND_FAIL
            || localNetworkResultCode == SL_LOCAL_NETWORK_SEND_TIMEOUT
            || localNetworkResultCode == SL_LOCAL_NETWORK_RECV_FAIL
            || localNetworkResultCode == SL_LOCAL_NETWORK_RECV_TIMEOUT)
        {
            if (retry())
            {
                return true;
            }
        }
        try
        {
            if (luaCallbackFunc != null)
            {
                if (recvPackages.Count > 0)
                {
                    LuaTable paramTable = LuaManager.Ins.GetLuaState().NewTable();
                    // Later packages keep their list index as the table key, so three packages
                    // give second argument body 0 and a table {[1]=body 1, [2]=body 2}. On a
                    // failure after some packages are complete, those bodies are still passed
                    // along with the failure code.
                    for (int i = 1; i < recvPackages.Count; ++i)
                    {
                        paramTable[i] = recvPackages[i].recvBodyData;
                    }
                    luaCallbackFunc.Call(localNetworkResultCode, recvPackages[0].recvBodyData, paramTable);
                }
                else
                {
                    // Without packages, the callback gets an empty string and a nil table.
                    luaCallbackFunc.Call(localNetworkResultCode, string.Empty, null);
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions from the Lua side are logged and swallowed, so the task still reports
            // completion to its caller.
            Debug.LogError(string.Format("BaseSocketTask Call Lua Exception: {0}", e.Message));
        }
        return false;
    }

    /// <summary>
    /// Completion handler for BeginGetHostEntry; it may run on another thread than Update, which
    /// sees the result only by polling ipEndPoint.
    /// </summary>
    static void getHostEntryCallback(IAsyncResult ar)
    {
        BaseSocketTask socketTask = ar.AsyncState as BaseSocketTask;
        // A failed lookup throws here; it is caught so that ipEndPoint stays null and Update reports
        // DNS_FAIL once timeOutConnect passes.
        IPHostEntry hostEntry;
        try { hostEntry = Dns.EndGetHostEntry(ar); } catch (SocketException) { return; }
        if (socketTask != null)
        {
            // Only the first resolved address is used.
            socketTask.ipEndPoint = new IPEndPoint(hostEntry.AddressList[0], socketTask.port);
        }
    }

    /// <summary>
    /// The callback is stored first so that even the early failures below reach Lua.
    /// </summary>
    public bool Init(string _address, int _port, byte[] data, LuaFunction callback)
    {
        luaCallbackFunc = callback;

        if (data == null)
        {
            return resultCallback(SL_LOCAL_NETWORK_LOGIC_ERROR);
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return resultCallback(SL_LOCAL_NETWORK_NOT_REACHABLE);
        }

        hostName = _address;
        port = _port;

        int bodyDataLen = data.Length;
        // generate send data
        sendData = new byte[5 + data.Length];
        // Only the first byte of the integer 255 is copied into the marker slot.
        Array.Copy(BitConverter.GetBytes(255), sendData, 1);
        Array.Copy(BitConverter.GetBytes(bodyDataLen), 0, sendData, 1, 4);
        Array.Copy(data, 0, sendData, 5, bodyDataLen);

        if (startDNS())
        {
            if (ipEndPoint != null)
            {
                return connect();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false only when starting the lookup throws, after reporting DNS_FAIL. When the
    /// lookup starts, ipEndPoint stays null, so the caller does not connect yet and Update waits
    /// for the callback.
    /// </summary>
    bool startDNS()
    {
        if (ipEndPoint == null)
        {
            IPAddress ip_address;
            if (IPAddress.TryParse(hostName, out ip_address))
            {
                ipEndPoint = new IPEndPoint(ip_address, port);
            }
            else
            {
                try
                {
                    Dns.BeginGetHostEntry(hostName, new AsyncCallback(BaseSocketTask.getHostEntryCallback), this);
                    statusStartTick = Time.realtimeSinceStartup;
                }
                catch
                {
                    return resultCallback(SL_LOCAL_NETWORK_DNS_FAIL);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true when the connection is established or pending; completion is detected later in
    /// Update by polling for writability. On failure it returns whatever resultCallback returns,
    /// which is true when a retry has started.
    /// </summary>
    bool connect()
    {
        try
        {
            socket = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            // Non-blocking mode lets Connect, Send and Receive return at once, which the per-frame
            // polling in Update relies on.
            socket.Blocking = false;
            // Linger on with a zero timeout makes Close drop the connection immediately and
            // discard unsent data.
            socket.LingerState = new LingerOption(true, 0);
            socket.Connect(ipEndPoint);
        }
        catch (Exception e)
        {
            bool processed = false;
            SocketException socketException = e as SocketException;
            if (socketException != null)
            {
                SocketError errorCode = socketException.SocketErrorCode;
                // These codes are the normal result of a non-blocking Connect that is still in
                // progress, not failures.
                if (errorCode == SocketError.WouldBlock || errorCode == SocketError.AlreadyInProgress)
                {
                    processed = true;
                }
            }
            if (!processed)
            {
                if (socketException != null)
                {
                    SocketError socketError = socketException.SocketErrorCode;
                    Debug.LogError(string.Format("SocketException, Msg={0}, SocketError={1}, ErrorCode={2}", socketException.Message, socketError.ToString(), socketException.ErrorCode));
                }
                else
                {
                    Debug.LogError(string.Format("Socket Connect Exception: {0}", e.Message));
                }
                return resultCallback(SL_LOCAL_NETWORK_CONNECT_FAIL);
            }
        }
        // Starts the connect timeout, also on the pending path.
        statusStartTick = Time.realtimeSinceStartup;
        return true;
    }

    /// <summary>
    /// Must be called repeatedly, once per frame or similar, until it returns false; it never
    /// blocks. Calling it again after FINISH or Close reports LOGIC_ERROR to Lua a second time.
    /// </summary>
    public bool Update()
    {
        if (sendData == null || currentStatus == SocketTaskStatus.FINISH || currentStatus == SocketTaskStatus.CLOSED)
        {
            return resultCallback(SL_LOCAL_NETWORK_LOGIC_ERROR);
        }
        float currentTick = Time.realtimeSinceStartup;
        float lastElapseTime = currentTick - statusStartTick;

        // dns resolve? or connect ?
        if (ipEndPoint == null)
        {
            // The DNS wait shares timeOutConnect and is measured from the moment the lookup
            // started.
            if (lastElapseTime > timeOutConnect)
            {
                Debug.LogWarning("DNS Timeout!");
                return resultCallback(SL_LOCAL_NETWORK_DNS_FAIL);
            }
            return true;
        }
        // Reached when the asynchronous lookup has just filled ipEndPoint; with an IP literal,
        // Init has already connected.
        if (socket == null && !connect())
        {
            return false;
        }

        // check timeouts
        switch (currentStatus)
        {
            case SocketTaskStatus.NOT_CONNECT:
                // Timeout checks run before any I/O, so a phase that has stalled fails even if
                // data would arrive this frame.
                if (lastElapseTime > timeOutConnect)
                {
                    Debug.LogWarning("Connect Timeout!");
                    return resultCallback(SL_LOCAL_NETWORK_CONNECT_TIMEOUT);
                }
                break;
            case SocketTaskStatus.SEND:
                if (lastElapseTime > timeOutSend)
                {
                    Debug.LogWarning("Send Timeout!");
                    return resultCallback(SL_LOCAL_NETWORK_SEND_TIMEOUT);
                }
                break;
            case SocketTaskStatus.RECV:
                if (lastElapseTime > timeOutReceive)
                {
                    Debug.LogWarning("Recv Timeout!");
                    return resultCallback(SL_LOCAL_NETWORK_RECV_TIMEOUT);
                }
                break;
        }

        // send data
        if (currentStatus == SocketTaskStatus.NOT_CONNECT || currentStatus == SocketTaskStatus.SEND)
        {
            try
            {
                // A zero-microsecond poll never waits; a socket reports writable once the pending
                // connect has finished, whether it succeeded or not, and Connected tells the two
                // apart.
                bool canWriteConn = socket.Poll(0, SelectMode.SelectWrite);
                if(canWriteConn)
                {
                    if(!socket.Connected)
                    {
                        return resultCallback(SL_LOCAL_NETWORK_CONNECT_FAIL);
                    }

                    // For a 5000-byte frame, successive writable frames send 2048, 2048 and then
                    // 904 bytes, assuming each Send takes the full chunk.
                    int nextPosition = Mathf.Min(sendPosition + SOCKET_TASK_SEND_CHUNK, sendData.Length);
                    sendPosition += socket.Send(sendData, sendPosition, nextPosition - sendPosition, SocketFlags.None);
                    if (sendPosition >= sendData.Length)
                    {
                        currentStatus = SocketTaskStatus.RECV;
                        statusStartTick = currentTick;
                    }
                    else if (currentStatus == SocketTaskStatus.NOT_CONNECT)
                    {
                        // After the first chunk of a frame too large to go in one call, the send
                        // timeout takes over from the connect timeout.
                        currentStatus = SocketTaskStatus.SEND;
                        statusStartTick = currentTick;
                    }
                }
            }
            catch (Exception e)
            {
                SocketException se = e as SocketException;
                // WouldBlock means the send buffer is full; the same chunk is tried again on the
                // next Update.
                if (se == null || se.SocketErrorCode != SocketError.WouldBlock)
                {
                    Debug.LogError(string.Format("BaseSocketTask Send Exception: {0}", e.Message));
                    return resultCallback(SL_LOCAL_NETWORK_SEND_FAIL);
                }
            }
        }

        // recv data
        if (currentStatus == SocketTaskStatus.RECV)
        {
            try
            {
                // init total package count
                if (totalPackageCount <= 0)
                {
                    // The reply starts with a one-byte package count, read only once per attempt,
                    // so at most 255 packages are expected.
                    byte[] recvPackageCount = new byte[1];
                    int recvCountBytes = socket.Receive(recvPackageCount, 1, SocketFlags.None);
                    if (recvCountBytes > 0)
                    {
                        totalPackageCount = recvPackageCount[0];
                    }
                    // A zero count, or a read that returned no bytes, ends the task with
                    // DATA_INVALID.
                    if (totalPackageCount <= 0)
                    {
                        return resultCallback(SL_LOCAL_NETWORK_DATA_INVALID);
                    }
                }
                // recv packages
                if (totalPackageCount > 0)
                {
                    // Keeps reading until every package is complete, a read returns zero bytes, or
                    // Receive throws WouldBlock; in the last two cases the partial state waits for
                    // the next Update.
                    while (recvPackages.Count < totalPackageCount)
                    {
                        if (receivingPackage == null)
                        {
                            receivingPackage = new RecvPackage();
                        }
                        // recv header
                        if (receivingPackage.bodyBytesToRecv < 0)
                        {
                            // Only the missing header bytes are requested, so bytes of the next
                            // package are never consumed into this header.
                            byte[] recvHeaderData = new byte[receivingPackage.headerBytesToRecv];
                            int recvBytes = socket.Receive(recvHeaderData, receivingPackage.headerBytesToRecv, SocketFlags.None);
                            if (recvBytes > 0)
                            {
                                // Bytes are placed after those already received: if 3 of 4 header
                                // bytes arrived earlier, headerBytesToRecv is 1 and this read
                                // lands at offset 4 - 1 = 3.
                                Array.Copy(recvHeaderData, 0, receivingPackage.recvHeaderData, receivingPackage.recvHeaderData.Length - receivingPackage.headerBytesToRecv, recvBytes);
                                receivingPackage.headerBytesToRecv -= recvBytes;
                            }
                            // header recv not complete
                            else
                            {
                                break;
                            }

                            // recv body
                            if (receivingPackage.headerBytesToRecv <= 0)
                            {
                                // The length uses BitConverter's platform byte order, matching the
                                // frame Init sends; the accepted range is 1 to 65536.
                                receivingPackage.bodyBytesToRecv = BitConverter.ToInt32(receivingPackage.recvHeaderData, 0);
                                if (receivingPackage.bodyBytesToRecv <= 0 || receivingPackage.bodyBytesToRecv > SOCKET_TASK_MAX_REVC_SIZE)
                                {
                                    return resultCallback(SL_LOCAL_NETWORK_DATA_INVALID);
                                }
                                receivingPackage.recvBodyData = new byte[receivingPackage.bodyBytesToRecv];
                            }
                        }

                        // recv body
                        if (receivingPackage.bodyBytesToRecv > 0)
                        {
                            byte[] recvBodyData = new byte[receivingPackage.bodyBytesToRecv];
                            int recvBytes = socket.Receive(recvBodyData, receivingPackage.bodyBytesToRecv, SocketFlags.None);
                            if (recvBytes > 0)
                            {
                                // The same offset rule as the header: for a 100-byte body with 60
                                // bytes still missing, new bytes start at offset 40.
                                Array.Copy(recvBodyData, 0, receivingPackage.recvBodyData, receivingPackage.recvBodyData.Length - receivingPackage.bodyBytesToRecv, recvBytes);
                                receivingPackage.bodyBytesToRecv -= recvBytes;
                            }
                            // body recv not complete
                            else
                            {
                                break;
                            }

                            // a whole package recved
                            if (receivingPackage.bodyBytesToRecv <= 0)
                            {
                                recvPackages.Add(receivingPackage);
                                receivingPackage = null;
                            }
                        }
                    }
                    if (recvPackages.Count >= totalPackageCount)
                    {
                        // FINISH is set before the callback so any later Update reports
                        // LOGIC_ERROR instead of reading again.
                        currentStatus = SocketTaskStatus.FINISH;
                        return resultCallback(SL_LOCAL_NETWORK_OK);
                    }
                }
            }
            catch (Exception e)
            {
                SocketException se = e as SocketException;
                // WouldBlock means no data is available yet, not an error.
                if (se == null || se.SocketErrorCode != SocketError.WouldBlock)
                {
                    Debug.LogError(string.Format("BaseSocketTask Recv Exception: {0}", e.Message));
                    return resultCallback(SL_LOCAL_NETWORK_RECV_FAIL);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Also invoked by retry, which sets the status back to NOT_CONNECT afterwards.
    /// </summary>
    public void Close()
    {
        if (socket != null)
        {
            socket.Close();
            socket = null;
        }
        currentStatus = SocketTaskStatus.CLOSED;
    }

    /// <summary>
    /// Cached resolution result for one host string.
    /// </summary>
    class HostCache
    {
        public string host;
        public IPAddress[] adr;
        public AddressFamily af;
    }
    /// <summary>
    /// Shared by all instances and only ever appended to in this code.
    /// </summary>
    private static List<HostCache> caches = new List<HostCache>();

    /// <summary>
    /// Parses host as an IP literal and reports InterNetwork as the family, giving a one-element
    /// array; IPAddress.Parse throws on anything that is not an address literal.
    /// </summary>
    public static IPAddress[] __ResolveIOSAddress(string host, out AddressFamily af)
    {
        List<IPAddress> ip_addresses = new List<IPAddress>();
        af = AddressFamily.InterNetwork;
        ip_addresses.Add(IPAddress.Parse(host));
        return ip_addresses.ToArray();
    }

    /// <summary>
    /// Looks up host by exact string comparison in a linear scan; on a miss it resolves and appends
    /// the result, so repeated hosts reuse the first result. If resolution throws, nothing is
    /// cached.
    /// </summary>
    public static IPAddress[] ResolveIOSAddress(string host, out AddressFamily af)
    {
        for (int i = 0; i < caches.Count; i++)
        {
            if (host == caches[i].host)
            {
                af = caches[i].af;
                return caches[i].adr;
            }
        }
        IPAddress[] adr = __ResolveIOSAddress(host, out af);

        HostCache cache = new HostCache();
        cache.adr = adr;
        cache.host = host;
        cache.af = af;
        caches.Add(cache);
        return adr;
    }
}
