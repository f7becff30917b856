using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System;
using LitJson;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.Networking;
using LordeTra;
namespace LordeTra.Phone
{
    public class NetManager
    {
        public delegate void HandlePaiTouchEnd();
        public event HandlePaiTouchEnd pai_touch_end_event;
        private static NetManager m_Me;
        public List<PQMLSocket> PqmlSockets;
        /// <summary>
        /// This default stays in use unless the serial yields a recognised type. It also names the
        /// image folder under nginx/html/img.
        /// </summary>
        public int tableId = 11234568;
        private NetManager()
        {
            
        }
        /// <summary>
        /// The instance is created on first access, with no locking.
        /// </summary>
        public static NetManager me
        {
            get
            {
                if (m_Me == null)
                m_Me = new NetManager();
                return m_Me;
            }
        }

        public void Update(float dt)
        {   
            // PqmlSockets stays null until the serial has been read, so Update does nothing before
            // then.
            if (PqmlSockets != null)
            {
                foreach (PQMLSocket pQMLSocket in PqmlSockets)
                {
                    pQMLSocket.Update(dt);
                }
            }
        }

        public void ParseCommandsByBoot()
        {   
            if (PqmlSockets != null)
            {
                
                foreach (PQMLSocket pQMLSocket in PqmlSockets)
                {
                    pQMLSocket.ParseCommandsByBoot();
                }
            }
        }

        public bool isOnline
        {
            get
            {
                return true;
            }
        }



        public void InitNetwork(string ip, int port, System.Action action = null)
        {
            (Boot.me != null ? (MonoBehaviour)Boot.me : BootDesigner.me).StartCoroutine(GetPlatFormInfo(ip, port, action));
        }

        IEnumerator GetPlatFormInfo(string ip, int port, System.Action action = null)
        {
            string tableSerialNum = null;
            DEVICE_PLATFORM_INFO platformInfo = new DEVICE_PLATFORM_INFO();
            // The loop polls every 0.2 s until the interface exists and returns info. If play
            // stops first, tableSerialNum stays null and no socket is created.
            while (Application.isPlaying)
            {
                
                if (InputManager._Instance.magictableInterface != null && InputManager._Instance.magictableInterface.GetPlatFormInfo(ref platformInfo))
                {
                    
                    tableSerialNum = platformInfo.SN;
                    Debug.Log("完整触摸框序列号： " + tableSerialNum);
                    Debug.Log("    长度： " + tableSerialNum.Length);
                    break;
                }
                yield return new WaitForSeconds(0.2f);
            }
            if (!string.IsNullOrEmpty(tableSerialNum)) {

                // Characters 2–3 give the type. Types 55, 75 and 65 replace the first four
                // characters with "1", "2" and "3". For example, serial "XY55123456" becomes
                // 1123456. int.Parse throws on non-digits or on values beyond the int range.
                int technicalType = int.Parse(tableSerialNum.Substring(2,2));
                if (technicalType == 55)
                {
                    string tableSerialNumNew = "1" + tableSerialNum.Substring(4);
                    Debug.Log("触摸框序列号： " + tableSerialNumNew);
                    Debug.Log("    长度： " + tableSerialNumNew.Length);
                    tableId = int.Parse(tableSerialNumNew);
                }
                if (technicalType == 75)
                {
                    tableId = int.Parse("2" + tableSerialNum.Substring(4));
                }
                if (technicalType == 65)
                {
                    tableId = int.Parse("3" + tableSerialNum.Substring(4));
                }
                // With default arguments this only creates and fills the table folder when it is
                // missing.
                SetDefaultFiles();
                var oldTableId = PlayerPrefs.GetString("pq_table_id");
                // PlayerPrefs is written and saved only when the stored id differs.
                if (oldTableId != tableId.ToString()) {
                    PlayerPrefs.SetString("pq_table_id" , tableId.ToString());
                    PlayerPrefs.Save();
                }
                Close();
                PqmlSockets = new List<PQMLSocket>();
                PQMLSocket localSocket = new PQMLSocket();
                localSocket.isLocalServer = true;
                // Local goes first and remote second. BroadcastVideoState and the phoneId routing
                // depend on this order.
                localSocket.InitNetwork("127.0.0.1", port);
                PqmlSockets.Add(localSocket);
                PQMLSocket remoteSocket = new PQMLSocket();
                remoteSocket.isLocalServer = false;
                remoteSocket.InitNetwork(ip, port);
                PqmlSockets.Add(remoteSocket);
                if (action != null)
                {
                    // The callback runs only after both sockets exist, and it never runs if no
                    // serial was read.
                    action();
                }
            }
        }

        const string defaultContentDir = "/DefaultContent";
        /// <summary>
        /// Works on DefaultContent and nginx/html/img/&lt;tableId&gt; under the working directory,
        /// top-level files only. A missing table folder is created and filled from DefaultContent.
        /// An existing one changes only when needSetDefaultFiles is set, and newFiles is checked
        /// just for null: null resets the table folder to the defaults, while non-null copies the
        /// table folder's files over DefaultContent.
        /// </summary>
        public void SetDefaultFiles(string newFiles = null, bool needSetDefaultFiles = false, System.Action call = null) {
            string defaultPath = Environment.CurrentDirectory + defaultContentDir;
            string targetPath = Environment.CurrentDirectory + "/nginx/html/img/" + tableId;
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
                string[] defaultFiles = Directory.GetFiles(defaultPath);
                foreach (string target in defaultFiles) {
                    string fileName = Path.GetFileName(target);
                    File.Copy(target , targetPath + "/" + fileName , true);
                }
            }
            else
            {
                if (needSetDefaultFiles) {
                    if (newFiles == null)
                    {
                        // For the reset, existing table files are deleted first, so nothing
                        // outside the default set remains.
                        string[] files = Directory.GetFiles(targetPath);
                        foreach (string target in files)
                        {
                            File.Delete(target);
                        }
                        files = Directory.GetFiles(defaultPath);
                        foreach (string target in files)
                        {
                            string fileName = Path.GetFileName(target);
                            File.Copy(target , targetPath + "/" + fileName , true);
                        }
                    }
                    else
                    {   
                        // For the reverse direction, DefaultContent is emptied and refilled from
                        // the table folder, making the current files the new defaults.
                        string[] files = Directory.GetFiles(defaultPath);
                        foreach (string target in files)
                        {
                            File.Delete(target);
                        }
                        files = Directory.GetFiles(targetPath);
                        foreach (string target in files)
                        {
                            string fileName = Path.GetFileName(target);
                            File.Copy(target , defaultPath + "/" + fileName , true);
                        }
                    }
                    // The callback fires only on this branch, never when the folder was just
                    // created or needSetDefaultFiles is false.
                    if (call != null) {
                        call();
                    }
                    
                }
                
            }
        }

        public void Close()
        {
            if (PqmlSockets != null)
            {
                foreach (PQMLSocket pQMLSocket in PqmlSockets)
                {
                    pQMLSocket.Close();
                }
                // The list is emptied after each socket is closed. GetPlatFormInfo then replaces
                // it with a new list.
                PqmlSockets.Clear();
            }
        }

        public void BroadcastVideoState(JsonData jsonData)
        {
            PqmlSockets[0].BroadcastVideoState(jsonData);
            PqmlSockets[1].BroadcastVideoState(jsonData);
        }

        public void SendTableFlag()
        {
            foreach (PQMLSocket pQMLSocket in PqmlSockets)
            {
                pQMLSocket.SendTableFlag();
            }
        }

        public void SendToClientByNet(JsonData data, int phoneId)
        {
            // -999 is PhoneStateValue's unset phoneId, and here it sends through both sockets. Ids
            // above 5000 use the remote socket, so 5001 goes to index 1 and 5000 to index 0.
            if (phoneId != -999)
            {
                var socketIndex = phoneId > 5000 ? 1 : 0;
                PqmlSockets[socketIndex].SendToClientByNet(data, phoneId);
            }
            else
            {
                PqmlSockets[0].SendToClientByNet(data, phoneId);
                PqmlSockets[1].SendToClientByNet(data, phoneId);
            }
        }

        public void SynSendToClientByNet(JsonData data, int phoneId)
        {
            // Only ids that map to the local socket are sent, and ids above 5000 are dropped
            // without notice.
            var socketIndex = phoneId > 5000 ? 1 : 0;
            if (socketIndex == 0)
            {
                PqmlSockets[socketIndex].SynSendToClientByNet(data, phoneId);
            }


        }

        public void SynSendToClientByNet(JsonData data)
        {
            // This overload without an id always uses the local socket.
            PqmlSockets[0].SynSendToClientByNet(data);
        }


    }

}
