// STAND-IN for the outside single-instance helper (Microsoft.Shell.SingleInstance), written from
// its callers in App.xaml.cs: the first instance holds a named mutex and listens on a named pipe;
// a later instance sends its command line there and exits, and the first hands it to
// SignalExternalCommandLineArgs on its UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static string channelName;
        private static readonly CancellationTokenSource cancel = new CancellationTokenSource();

        /// <summary>
        /// True for the first instance; a later one forwards its command line and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            channelName = uniqueName + Environment.UserName;
            singleInstanceMutex = new Mutex(true, channelName, out bool firstInstance);
            if (firstInstance)
            {
                new Thread(Listen) { IsBackground = true }.Start();
            }
            else
            {
                singleInstanceMutex.Dispose();
                singleInstanceMutex = null;
                SignalFirstInstance(Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            cancel.Cancel();
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Dispose();
                singleInstanceMutex = null;
            }
        }

        private static void SignalFirstInstance(string[] args)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", channelName, PipeDirection.Out))
                {
                    client.Connect(5000);
                    var writer = new BinaryWriter(client);
                    writer.Write(args.Length);
                    foreach (var arg in args)
                    {
                        writer.Write(arg);
                    }
                    writer.Flush();
                    client.WaitForPipeDrain();
                }
            }
            catch (Exception)
            {
                // The first instance is not listening (starting or ending): nothing to tell.
            }
        }

        private static void Listen()
        {
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(channelName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        server.WaitForConnectionAsync(cancel.Token).Wait();
                        var reader = new BinaryReader(server);
                        var args = new string[reader.ReadInt32()];
                        for (int i = 0; i < args.Length; i++)
                        {
                            args[i] = reader.ReadString();
                        }
                        var app = (TApplication)Application.Current;
                        app.Dispatcher.BeginInvoke(new Action(() => app.SignalExternalCommandLineArgs(args)));
                    }
                }
                catch (Exception)
                {
                    // Cancelled by Cleanup, or a broken message: listen again unless cancelled.
                }
            }
        }
    }
}
