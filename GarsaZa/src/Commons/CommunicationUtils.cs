using System;
using System.IO.Pipes;

namespace GarsaZa.Commons
{
    public static class CommunicationUtils
    {
        /// <summary>
        /// Waits asynchronously for one connection; the callback gets the server stream as its
        /// AsyncState.
        /// </summary>
        public static void OpenPipeServer(string pipeName, AsyncCallback onConnected, int bufferSize)
        {
            var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous, bufferSize, bufferSize);
            server.BeginWaitForConnection(onConnected, server);
        }
    }
}
