/*
 * Start-up and per-frame driver of the table app. On Awake it forces a full-screen resolution and
 * restarts the local touch server executable if one is in the working directory. It then resets
 * the shared phone state table, passes the item root to FaPaiMgr, and connects to the content
 * server after a short delay. Once the connection callback has fired, each Update advances
 * networking, parses received commands, then updates ripples, phones and FaPaiMgr, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace LordeTra.Phone
{
    public class Boot : MonoBehaviour
    {
        private static Boot m_me;

        public string ip = "203.0.113.10";
        public int port = 3392;
        public double identifyTime = 0.2;

        public RippleEffect rippleEffect;
        public PhoneManager phoneManager;
        public Vector3Int phoneInfo;

        public Transform paiRoot;

        public QRCode QrCode;

        private bool toggle = true;
        private bool netInit;

        private bool updatePhoneByDev;

        public static Boot me
        {
            get { return m_me; }
        }
        // Use this for initialization


        void Awake()
        {
            Screen.SetResolution(3840, 2160, true);
            try
            {
                #region Exe方式执行

            

            string  path = Environment.CurrentDirectory + "/pqtable_server_release.exe";
            if (File.Exists(path))
            {
                // Any running instance is killed first, so only the newly started process remains.
                Process[] serverProcesses = Process.GetProcessesByName("pqtable_server_release");
                foreach (Process process in serverProcesses)
                {
                    process.Kill();
                }
                Process.Start(path);
            }

            #endregion
            }
            catch (Exception e)
            {
                // Rethrows, so a failure to kill or start the server ends Awake before the rest of
                // the set-up runs.
                throw;
            }

            m_me = this;
            netInit = false;
            RALNOLIO.Multitouch.MultiTouch.Init(rippleEffect);

            // The table is static and outlives this component, so it is cleared and replaced on
            // every Awake.
            if (PhoneStateValue.PhoneStateValues != null)
                PhoneStateValue.PhoneStateValues.Clear();

            PhoneStateValue.spawnPosTouchId = PhoneStateValue.DEFUALTTOUCHID;
            PhoneStateValue.PhoneStateValues = new Dictionary<int, PhoneStateValue>();

            FaPaiMgr.me.SetPaiRoot(paiRoot, phoneManager);
            StartCoroutine(NetInit());
        }

        private void CreateSpritesCallback(PQIntTex2DDictionary texture2Ds)
        {
        }

        private IEnumerator NetInit()
        {
            yield return new WaitForSeconds(1.5f);

            NetManager.me.InitNetwork(ip, port, () => { netInit = true; });
        }

        // Update is called once per frame
        void Update()
        {
            // netInit becomes true only in the InitNetwork callback, so nothing is updated before
            // the connection is up.
            if (toggle && netInit)
            {
                NetManager.me.Update(Time.deltaTime);

                NetManager.me.ParseCommandsByBoot();

                if (rippleEffect)
                    rippleEffect.UpdateRipple(phoneManager);

                if (phoneManager)
                    phoneManager.UpdatePhone(Time.deltaTime);

                FaPaiMgr.me.Update(Time.deltaTime);
            }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

    }

    void OnDestroy()
        {
            NetManager.me.Close();
        }
    }

}
