/*
 * Command-line host with two modes. With "slave" it serves Modbus TCP through a TcpServer for a
 * given time. Otherwise it finds a BaseDevice subclass by its class name in BaseDevice's assembly
 * and builds it on a TcpComm. It waits briefly for the connection, then reads, writes or listens
 * to registers and prints the results. The exit code is 2 for too few arguments, 1 when the
 * operation throws, and 0 otherwise.
 */
using System;
using System.Linq;
using System.Threading;
using SCADA;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Modbus;

// A host program in a few lines: a driver by class name on a TcpComm, or a Modbus TCP slave.
//   Example slave <port> [registers] [seconds]
//   Example <Driver> <host:port> read <reg> [reg ...]
//   Example <Driver> <host:port> write <reg> <value>
//   Example <Driver> <host:port> listen <registers> [seconds]
static class Program
{
    static int Main(string[] args)
    {
        // Lets 16 worker and 16 I/O threads start at once, without the pool's gradual ramp-up.
        ThreadPool.SetMinThreads(16, 16);
        if (args.Length >= 2 && args[0] == "slave")
        {
            var server = new TcpServer(int.Parse(args[1]));
            var slave = new ModbusSlaveTcp(new TcpServerComm("127.0.0.1", 0) { TcpServer = server });
            slave.BeginListen(args.Length > 2 ? args[2] : "HR0-HR99,C0-C99");
            Console.WriteLine($"Modbus TCP slave on port {args[1]}, for masters on 127.0.0.1");
            // The main thread only sleeps, for the given seconds or forever, while the slave keeps
            // serving.
            Thread.Sleep(args.Length > 3 ? int.Parse(args[3]) * 1000 : Timeout.Infinite);
            return 0;
        }
        if (args.Length < 4)
        {
            Console.WriteLine("usage: Example slave <port> [registers] [seconds] | Example <Driver> <host:port> read|write|listen ...");
            return 2;
        }
        var hostPort = args[1].Split(':');
        var comm = new TcpComm(hostPort[0], int.Parse(hostPort[1]));
        // First throws when no type matches. This happens outside the try, so it is not reported
        // through the exit-code-1 path.
        var type = typeof(BaseDevice).Assembly.GetTypes().First(t => t.Name == args[0] && typeof(BaseDevice).IsAssignableFrom(t));
        var device = (BaseDevice)Activator.CreateInstance(type, comm, 1);
        // Waits at most 50 × 100 ms = 5 s, then goes on even if the connection is not up.
        for (int i = 0; i < 50 && comm.ConnectState != ConnectStates.Connected; i++) Thread.Sleep(100);
        try
        {
            switch (args[2])
            {
                case "write":
                    // "write" needs args[4]. Without it, the IndexOutOfRangeException is caught
                    // below and the exit code is 1.
                    var written = device.WriteReg(args[3], int.Parse(args[4]));
                    Console.WriteLine($"write {args[3]}={args[4]}: {(written.IsSucceed && written.ReturnValue ? "True" : $"failed: {written.ErrorMessage}")}");
                    Print(args[3], device.ReadReg(args[3]));
                    break;
                case "listen":
                    // The sender is the RegInfo that changed. Only names present in ListenReg are
                    // printed.
                    device.RegValueChanged += (s, e) => { if (device.ListenReg.ContainsKey(((RegInfo)s).RegName)) Console.WriteLine($"{((RegInfo)s).RegName} = {e.NewValue}"); };
                    device.BeginListen(args[3], 200);
                    Thread.Sleep(args.Length > 4 ? int.Parse(args[4]) * 1000 : Timeout.Infinite);
                    break;
                default:
                    foreach (var reg in args.Skip(3))
                        Print(reg, device.ReadReg(reg));
                    break;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"{args[0]}: {ex.Message}");
            Environment.Exit(1);
        }
        // Environment.Exit ends the process even while other foreground threads still run, so the
        // return below is never reached.
        Environment.Exit(0);
        return 0;
    }

    static void Print(string reg, ExecuteResult<int?> result)
    {
        Console.WriteLine(result.IsSucceed ? $"{reg} = {result.ReturnValue}" : $"{reg}: read failed: {result.ErrorMessage}");
    }
}
