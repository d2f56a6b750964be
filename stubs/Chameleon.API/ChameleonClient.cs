// Stand-in for the Chameleon player's client library, which can't be had here: each call goes to
// the player as a line over TCP, its name and arguments tab-separated. It raises no callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;

namespace Chameleon.API
{
    public interface IChameleonCallback
    {
        void OnlineStatus(string a, string b, string c, bool d);

        void Thumbnail(string project, string scene, string base64);

        void AsRunReport(string id);
    }

    public class TagData
    {
        public int Type { get; set; }

        public string Value { get; set; }
    }

    public class ChameleonClient
    {
        private TcpClient tcp;
        private StreamWriter writer;

        public CommunicationState State { get; private set; }

        public static ChameleonClient CreateTcpClient(IChameleonCallback callback, string ip, int port)
        {
            var client = new ChameleonClient { State = CommunicationState.Faulted };
            try
            {
                client.tcp = new TcpClient(ip, port);
                client.writer = new StreamWriter(client.tcp.GetStream()) { AutoFlush = true };
                client.State = CommunicationState.Opened;
            }
            catch (SocketException)
            {
                // State stays Faulted.
            }
            return client;
        }

        public void Abort()
        {
            tcp?.Close();
            State = CommunicationState.Closed;
        }

        public void LoadProject(string project) => Send("LoadProject", project);

        public void SetOnline(string assetName, string project, string scene, Dictionary<string, TagData> content, bool isBug) =>
            Send("SetOnline", assetName, project, scene, content, isBug);

        public void Update(string project, string scene, Dictionary<string, TagData> content) => Send("Update", project, scene, content);

        public void SetOffline(string project, string scene) => Send("SetOffline", project, scene);

        private void Send(params object[] args)
        {
            string line = string.Join("\t", args.Select(arg => arg is Dictionary<string, TagData> tags
                ? string.Join("\t", tags.Select(tag => tag.Key + "=" + tag.Value.Value)) : arg));
            try
            {
                lock (this) writer.WriteLine(line);
            }
            catch (Exception)
            {
                State = CommunicationState.Faulted;
                throw;
            }
        }
    }
}
