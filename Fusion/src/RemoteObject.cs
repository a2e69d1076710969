/*
 * An object that another process of the program reaches by name, through .NET Remoting over an IPC
 * channel. A Server listens under a name (App uses its InstanceIdentifier) and publishes objects
 * there, each under its type's full name; a Client of the same name connects to the object of a
 * type and calls it in the server's process. SingleInstanceActivator is how a second start hands
 * its arguments to the first; features publish their own services through StartExternalService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Fusion {
public abstract class RemoteObject : MarshalByRefObject {

    /// <summary>
    /// A published object lives as long as its server, instead of the lease's default minutes.
    /// </summary>
    public override object InitializeLifetimeService() {
        return null;
    }

    private static string GetUri(Type type) {
        return type.FullName;
    }

    public sealed class Server : IDisposable {

        private readonly IpcServerChannel channel;
        private readonly List<RemoteObject> published = new List<RemoteObject>();

        /// <summary>
        /// Listens under name; priority orders this channel among the process's channels.
        /// </summary>
        public Server(string name, int priority) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            IDictionary properties = new Hashtable();
            properties["name"]     = "Fusion server " + name;
            properties["portName"] = name;
            properties["priority"] = priority;
            channel = new IpcServerChannel(properties, null);
            ChannelServices.RegisterChannel(channel, false);
        }

        /// <summary>
        /// Publishes the object under its type; a second object of a published type is refused
        /// with a RemotingException.
        /// </summary>
        public void Publish(RemoteObject service) {
            lock (published) {
                RemotingServices.Marshal(service, GetUri(service.GetType()));
                published.Add(service);
            }
        }

        public void Dispose() {
            lock (published) {
                foreach (var remoteObject in published) {
                    RemotingServices.Disconnect(remoteObject);
                }
                published.Clear();
            }
            channel.StopListening(null);
            ChannelServices.UnregisterChannel(channel);
        }
    }

    public sealed class Client : IDisposable {

        private static readonly object ChannelLock = new object();
        private static IpcClientChannel channel;

        public Client(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            Name = name;
            // One client channel serves every client of the process.
            lock (ChannelLock) {
                if (channel == null) {
                    IDictionary properties = new Hashtable();
                    properties["name"] = "Fusion client";
                    channel = new IpcClientChannel(properties, null);
                    ChannelServices.RegisterChannel(channel, false);
                }
            }
        }

        public string Name { get; private set; }

        /// <summary>
        /// Returns a proxy of the object of type T that the server of this name publishes, or null
        /// when no server of that name is running or it publishes no such object.
        /// </summary>
        public T Connect<T>() where T : RemoteObject {
            var proxy = (T)Activator.GetObject(typeof(T), "ipc://{0}/{1}".FormatInvariant(Name, GetUri(typeof(T))));
            try {
                // The first call that reaches the server; it fails when nothing answers.
                proxy.GetLifetimeService();
                return proxy;
            } catch (Exception ex) {
                Trace.TraceInformation("No remote object '{0}' at '{1}'. {2}", typeof(T).FullName, Name, ex.Message);
                return null;
            }
        }

        public void Dispose() {
        }
    }
}

}
