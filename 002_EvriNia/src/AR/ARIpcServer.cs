/*
 * Hosts a single-client TCP channel on the loopback address for talking to the AR viewer. Start
 * binds a listener, preferring the default port and otherwise taking any free one, and exposes the
 * chosen number through Port. AcceptClient waits for one connection and only then creates the
 * stream, reader and buffer that Read and WriteAsync depend on, so it has to complete before
 * either is used. Messages are UTF-16 text; reads return raw chunks and writes are serialized by a
 * semaphore. I/O errors are logged rather than thrown.
 */
using log4net;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using alroVel;
using System.Reflection;

namespace EvriNia.AR
{
  public class ARIpcServer : IDisposable
  {
    /// <summary>
    /// Logger named after the declaring type of the running method.
    /// </summary>
    private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

    private const int DefaultPort = 4540;
    private static readonly Encoding MessageEncoding = Encoding.Unicode;


    private TcpListener listener;
    private TcpClient client;

    private char[] buffer;
    private NetworkStream networkStream;
    private StreamReader networkStreamReader;
    /// <summary>
    /// One write at a time, so the bytes of messages sent at once don't interleave.
    /// </summary>
    private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);


    /// <summary>
    /// Holds the default until Start assigns the port actually bound, which can differ when 4540 is
    /// taken.
    /// </summary>
    public int Port { get; private set; } = DefaultPort;

    public bool Connected => networkStream != null && client.Connected;

    public bool AcceptReceived => networkStream != null && client.Connected;


    public void Start()
    {
      // Tries the fixed port first, then 0, which makes the operating system pick a free port.
      foreach (int port in new[] { DefaultPort, 0 })
      {
        TcpListener l = new TcpListener(IPAddress.Loopback, port);
        l.ExclusiveAddressUse = true;
        try
        {
          // A backlog of one is enough because only one viewer connects.
          l.Start(1);
        }
        catch (SocketException)
        {
          if (port == 0)
          {
            // A failure with a system-assigned port has no fallback left, so the exception
            // propagates to the caller.
            throw;
          }

          // Default port is in use, let system assign one.
          continue;
        }

        listener = l;
        break;
      }

      // Reads the real bound port, needed when port 0 was requested.
      Port = ((IPEndPoint) listener.LocalEndpoint).Port;

      if (log.IsDebugEnabled)
      {
        log.Debug($"Listens on: {Port}");
      }
    }

    public async Task AcceptClient()
    {
      try
      {
        client = await listener.AcceptTcpClientAsync();
      }
      catch (ObjectDisposedException)
      {
        // A listener stopped by Dispose ends the wait here; the method returns with no client and
        // the streams stay null.
        return;
      }
      catch (SocketException x)
      {
        log.Error("AcceptClient failed.", x);
        return;
      }

      log.Info($"New connection on: {Port}");

      networkStream = client.GetStream();
      // Encoding.Unicode uses two bytes per char, so the char buffer matches the socket buffer in
      // bytes: a 65536-byte receive buffer gives 32768 chars.
      buffer = new char[client.ReceiveBufferSize / 2];
      networkStreamReader = new StreamReader(networkStream, MessageEncoding);
    }


    /// <summary>
    /// Returns the next chunk of decoded text as it arrives, not a framed message; callers must
    /// reassemble messages. Null means the stream ended or the read failed, since any caught error
    /// leaves read at zero.
    /// </summary>
    public async Task<string> Read()
    {
      int read = 0;

      try
      {
        read = await networkStreamReader.ReadAsync(buffer, 0, buffer.Length);
      }
      catch (IOException x)
      {
        if (x.InnerException is SocketException sex)
        {
          if (IgnoreSocketException(sex))
          {
            log.Warn($"Read failed, socket error: {sex.ErrorCode} {sex.Message}");
          }
          else
          {
            log.Error($"Read failed, socket error: {sex.ErrorCode} {sex.Message}");
          }
        }
        else
        {
          log.Error("Read failed.", x);
        }
      }
      catch (Exception x)
      {
        log.Error("Read failed.", x);
      }

      // Zero chars read means the peer closed the stream or an exception was logged above.
      if (read == 0)
      {
        return null;
      }

      if (log.IsDebugEnabled)
      {
        log.Debug($"Read chunk of size {read}.");
      }

      return new string(buffer, 0, read);
    }

    public async Task WriteAsync(string str)
    {
      // Silently drops the message when no client is connected, so writing before AcceptClient
      // completes is harmless.
      if (!Connected)
      {
        return;
      }

      byte[] buffer = MessageEncoding.GetBytes(str);
      await WriteAsync(buffer);
    }

    private async Task WriteAsync(byte[] buffer)
    {
      if (!client.Connected)
      {
        return;
      }

      await writeLock.WaitAsync();
      try
      {
        await networkStream.WriteAsync(buffer, 0, buffer.Length);
      }
      catch (IOException x)
      {
        if (x.InnerException is SocketException sex)
        {
          if (IgnoreSocketException(sex))
          {
            log.Warn($"Write failed, socket error: {sex.ErrorCode} {sex.Message}");
          }
          else
          {
            log.Error($"Write failed, socket error: {sex.ErrorCode} {sex.Message}");
          }
        }
        else
        {
          log.Error("Write failed.", x);
        }
      }
      catch (Exception x)
      {
        log.Error("Write failed.", x);
      }
      finally
      {
        writeLock.Release();
      }
    }

    /// <summary>
    /// Resets and aborts are what a viewer closing its end produces, so they are logged as warnings
    /// instead of errors.
    /// </summary>
    private static bool IgnoreSocketException(SocketException sex)
    {
      SocketError code = sex.SocketErrorCode;
      return code == SocketError.ConnectionReset || code == SocketError.ConnectionAborted;
    }


    /// <summary>
    /// Stops accepting new connections and closes any accepted one.
    /// </summary>
    public void Dispose()
    {
      try
      {
        listener?.Stop();
        // Closes the accepted viewer's connection with its stream.
        client?.Close();
      }
      catch (Exception x)
      {
        log.Error("Listener stop failed.", x);
      }
    }
  }
}
