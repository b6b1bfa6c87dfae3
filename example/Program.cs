using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight.Messaging;
using Sellaro.WebAPI;

namespace Example
{
    /// <summary>
    /// Does a host window's part: shows the lock messages, logs in, lists the servers and counts the warnings.
    /// Usage: Example.exe USER PASSWORD
    /// </summary>
    class Program
    {
        // Messenger holds its recipients weakly, so the window's stand-in is kept in a field.
        static readonly object Window = new object();

        [DataContract]
        class Server
        {
            [DataMember] public string server_id { get; set; }
            [DataMember] public string name { get; set; }
            [DataMember] public string alias { get; set; }
        }

        [DataContract]
        class ServerList
        {
            [DataMember] public string total { get; set; }
            [DataMember] public List<Server> data { get; set; }
        }

        static void Main(string[] args)
        {
            Messenger.Default.Register<string>(Window, "MainWindowsMes", message => Console.WriteLine("[window] " + message));
            string[] login = User.ClientLogin(args[0], args[1]);
            Console.WriteLine(string.Join(" ", login));
            if (login[0] != "success") return;

            ServerList servers = (ServerList)Servers.GetServersList(typeof(ServerList), "1");
            Console.WriteLine("servers: " + servers.total);
            foreach (Server server in servers.data)
                Console.WriteLine("  {0} {1} {2}", server.server_id, server.name, server.alias);
            Console.WriteLine("warnings: " + Warns.GetAllWarnsCount()["count"]);
            ApiHelper.OutLogin();
        }
    }
}
