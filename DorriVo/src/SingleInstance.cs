using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Entities.Ui.Login;
using Newtonsoft.Json;

namespace NORVITRO
{
    /// <summary>
    /// Keeps one client per user session. The first process owns a named mutex and listens on a
    /// named pipe, both named after the IPC channel (Constants.ChannelName without its "ipc://"
    /// scheme); a later process hands its launch data (UriData) over that pipe and exits.
    /// </summary>
    public sealed class SingleInstance : IDisposable
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(SingleInstance) };
        private readonly string _name;
        private readonly Mutex _mutex;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public SingleInstance(string channelName)
        {
            _name = channelName.Substring(channelName.IndexOf("://", StringComparison.Ordinal) + 3);
            _mutex = new Mutex(true, "Local\\" + _name, out bool createdNew);
            IsFirstInstance = createdNew;
        }

        public bool IsFirstInstance { get; }

        /// <summary>Sends the launch data to the running instance; false when it cannot be reached.</summary>
        public bool SendToFirstInstance(UriData uriData, int timeoutMilliseconds = 3000)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", _name, PipeDirection.Out))
                {
                    client.Connect(timeoutMilliseconds);
                    using (var writer = new StreamWriter(client))
                    {
                        writer.WriteLine(JsonConvert.SerializeObject(uriData));
                    }
                }
                return true;
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                return false;
            }
        }

        /// <summary>Hands each later launch's data, as ExistProcessData, to onLaunch on a pool thread.</summary>
        public void Listen(Action<ExistProcessData> onLaunch)
        {
            Task.Run(async () =>
            {
                while (!_stop.IsCancellationRequested)
                {
                    try
                    {
                        using (var server = new NamedPipeServerStream(_name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                        {
                            await server.WaitForConnectionAsync(_stop.Token).ConfigureAwait(false);
                            string line = new StreamReader(server).ReadLine();
                            var uriData = string.IsNullOrEmpty(line) ? null : JsonConvert.DeserializeObject<UriData>(line);
                            if (uriData != null)
                            {
                                onLaunch(new ExistProcessData(uriData));
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex, nameof(Listen));
                    }
                }
            });
        }

        public void Dispose()
        {
            _stop.Cancel();
            if (IsFirstInstance)
            {
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
    }
}
