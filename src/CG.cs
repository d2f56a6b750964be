/*
 * Sends clock and label values to a Chameleon server through a TCP client, and can set that
 * content online or offline. The public methods build the tag content on the caller's thread and
 * start a new thread for each request, so the caller does not wait on the network. Each worker
 * checks the shared client under the lock, aborts and recreates it if it is not open, and gives up
 * with a logged report if the new client is still not open. Errors are logged rather than thrown,
 * so callers get no result back.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

using BLSoft;
using Chameleon.API;

namespace dummyReader
{
    internal class CG : MarshalByRefObject, IChameleonCallback
    {
        private ChameleonClient _client;

        /// <summary>
        /// The lock covers reading or writing the field, and the state check, Abort and reconnect
        /// in the worker methods, so that no two threads replace the client at once.
        /// </summary>
        private ChameleonClient client
        {
            get { lock (locker) { return _client; } }
            set { lock (locker) { _client = value; } }
        }

        /// <summary>
        /// A failure here is only logged, which leaves the client unset. SetOffline returns early
        /// in that case.
        /// </summary>
        public CG()
        {
            try
            {
                client = ChameleonClient.CreateTcpClient(this, Globals.playerIP, Globals.playerPort);
            }
            catch (Exception e)
            {
                ErrorLog.Log(ErrorLogType.Error, "CG(): + " + e.Message);
            }
        }

        /// <summary>
        /// Both tags use Type 0 and the keys "^clock" and "^label". With bugon true the content
        /// goes to SetOnline as the asset "clock" with isBug set. Otherwise it is sent as an update
        /// to the scene. For example, UpdateBug("12:00", "HOME") sends only an Update.
        /// </summary>
        public void UpdateBug(string clock, string label, bool bugon = false)
        {
            var content = new Dictionary<string, TagData>();
            var td = new TagData();
            td.Type = 0;
            td.Value = clock;
            content.Add("^clock", td);

            td = new TagData();
            td.Type = 0;
            td.Value = label;
            content.Add("^label", td);

            // Every call starts its own thread, so two quick calls are not ordered against each
            // other on the server.
            if (bugon)
                new Thread(() => SetOnline(this, "clock", Globals.project, Globals.scene, content, true)).Start();
            else
                new Thread(() => UpdateBug(this, Globals.project, Globals.scene, content)).Start();
        }

        /// <summary>
        /// Runs on its own thread, just like UpdateBug, so it is not ordered against an update that
        /// is still pending.
        /// </summary>
        public void BugOff()
        {
            new Thread(() => SetOffline(this, Globals.project, Globals.scene)).Start();
        }

        public void OnlineStatus(string a, string b, string c, bool d)
        {
        }

        public void Thumbnail(string project, string scene, string base64)
        {
        }

        public void AsRunReport(string id)
        {
        }

        #region Chameleon Methods

        /// <summary>
        /// The lock covers only the state check and the reconnect. LoadProject and SetOnline run
        /// after it is released, and the project is loaded before the asset is set online.
        /// </summary>
        private void SetOnline(object callback, string assetName, string project,
            string scene, Dictionary<string, TagData> content, bool isBug)
        {
            try
            {
                // If the client is not open, it is aborted and replaced. If the replacement is
                // also not open, the request is dropped after a report is logged.
                lock (locker)
                    if (client.State != CommunicationState.Opened)
                    {
                        client.Abort();
                        client = ChameleonClient.CreateTcpClient(this, Globals.playerIP, Globals.playerPort);
                        if (client.State != CommunicationState.Opened)
                        {
                            ErrorLog.Log(ErrorLogType.Report, "SetOnline() thread: Couldn't connect to Chameleon Web Server");
                            return;
                        }
                    }

                client.LoadProject(project);
                client.SetOnline(assetName, project, scene, content, isBug);
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, "SetOnline() thread: " + ex.Message);
            }
        }

        /// <summary>
        /// Same reconnect step as SetOnline, followed by a single Update call without loading the
        /// project.
        /// </summary>
        private void UpdateBug(object callback, string project, string scene, Dictionary<string, TagData> content)
        {
            try
            {
                lock (locker)
                    if (client.State != CommunicationState.Opened)
                    {
                        client.Abort();
                        client = ChameleonClient.CreateTcpClient(this, Globals.playerIP, Globals.playerPort);
                        if (client.State != CommunicationState.Opened)
                        {
                            ErrorLog.Log(ErrorLogType.Report, "UpdateBug() thread: Couldn't connect to Chameleon Web Server");
                            return;
                        }
                    }

                client.Update(project, scene, content);
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, "UpdateBug() thread: " + ex.Message);
            }
        }

        private void SetOffline(object callback, string project, string scene)
        {
            try
            {
                // Skips the whole request when no client was ever created.
                if (client == null) return;
                lock (locker)
                    if (client.State != CommunicationState.Opened)
                    {
                        client.Abort();
                        client = ChameleonClient.CreateTcpClient(this, Globals.playerIP, Globals.playerPort);
                        if (client.State != CommunicationState.Opened)
                        {
                            ErrorLog.Log(ErrorLogType.Report, "SetOffline() thread: Couldn't connect to Chameleon Web Server");
                            return;
                        }
                    }

                client.SetOffline(project, scene);
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Error, "SetOffline() thread: " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// The lock is static, so every CG instance shares it. A reconnect in one instance blocks
        /// the client access of all the others.
        /// </summary>
        private static readonly object locker = new object();
    }
}
