using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace DE
{
    /// <summary>
    /// Keeps the application to one running instance. A named mutex tells the first instance from
    /// the later ones; a later instance hands its command-line arguments to the first one through
    /// a named pipe, one argument per line.
    /// </summary>
    public class SingleInstance
    {
        private const int CONNECT_TIMEOUT = 5000;

        private readonly string _name;
        private readonly Mutex _mutex;
        private readonly bool _isFirstInstance;

        public delegate void ArgEvent(object sender, ArgumentsReceivedEventArgs e);

        /// <summary>
        /// Raised on the listener thread, not on the UI thread, each time a later instance passes
        /// its arguments.
        /// </summary>
        public event ArgEvent ArgumentsReceived;

        public SingleInstance()
        {
            // The user name keeps the instances of different users on one machine apart.
            _name = "DE.SingleInstance." + Environment.UserName;
            // The mutex is held for the life of this object, so it must stay referenced.
            _mutex = new Mutex(true, _name, out _isFirstInstance);
        }

        /// <summary>
        /// True when no other instance held the mutex when this one started.
        /// </summary>
        public bool IsFirstInstance
        {
            get { return _isFirstInstance; }
        }

        /// <summary>
        /// Starts a background thread that waits for later instances and raises ArgumentsReceived
        /// for each one that connects.
        /// </summary>
        public void ListenForArgumentsFromSuccessiveInstances()
        {
            Thread listener = new Thread(Listen);
            listener.IsBackground = true;
            listener.Start();
        }

        /// <summary>
        /// Sends the arguments to the first instance and returns once they are written.
        /// </summary>
        public void PassArgumentsToFirstInstance(string[] args)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", _name, PipeDirection.Out))
            {
                client.Connect(CONNECT_TIMEOUT);
                using (StreamWriter writer = new StreamWriter(client))
                {
                    foreach (string arg in args)
                    {
                        writer.WriteLine(arg);
                    }
                }
            }
        }

        private void Listen()
        {
            while (true)
            {
                using (NamedPipeServerStream server = new NamedPipeServerStream(_name, PipeDirection.In))
                {
                    server.WaitForConnection();
                    List<string> args = new List<string>();
                    using (StreamReader reader = new StreamReader(server))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            args.Add(line);
                        }
                    }
                    OnArgumentsReceived(args.ToArray());
                }
            }
        }

        private void OnArgumentsReceived(string[] args)
        {
            if (ArgumentsReceived != null)
            {
                ArgumentsReceived(this, new ArgumentsReceivedEventArgs(args));
            }
        }
    }
}
