/*
 * A per-phone state record held in the static PhoneStateValues registry, keyed by int. It stores
 * the phone's IMEI, phoneId, effect commands and inch sizes, plus a picture list that GetPicList
 * fills from a server reply, moving loadPicState to End.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace LordeTra.Phone
{
    public class PhoneStateValue
    {
        public enum LoadPictureState
        {
            None,
            Start,
            End,
        }

        public LoadPictureState loadPicState = LoadPictureState.None;
        /// <summary>
        /// spawnPosTouchId starts at this value.
        /// </summary>
        public const int DEFUALTTOUCHID = -876;

        public enum Command
        {
            /// <summary>
            /// Enum values are explicit: they are the videostatus numbers exchanged with the
            /// phones.
            /// </summary>
            TTP_Phone_Up = 4,    //进触摸框手机态
            PTT_Stay_Standard = 1,   //从手机态回到桌面态
            TTP_Play_Video = 2,    //有影像   点击工具栏影像按钮
            PTT_Entry_No_Video = 3,   //无影像
        }


        public string IMEI;
        public Command showEffect = Command.TTP_Phone_Up;

        /// <summary>
        /// -999 is the unset id. NetManager.SendToClientByNet sends to both sockets when it sees
        /// this value.
        /// </summary>
        public int phoneId = -999;

        public Command entry_show_effect = Command.TTP_Phone_Up;

        public const string serverProfileKey = "server_pics";

        public static int spawnPosTouchId = DEFUALTTOUCHID;

        public float image_width_inch = -1;
        public float image_height_inch = -1;
        public float screen_width_inch = -1;
        public float screen_height_inch = -1;
        public const float TableDPI = 80.11f;

        public static Dictionary<int, PhoneStateValue> PhoneStateValues;
        public Dictionary<int, VideoPicture> picDics;

        /// <summary>
        /// Searches the stored values by their phoneId field rather than by dictionary key,
        /// returning the first match. PhoneStateValues must not be null.
        /// </summary>
        public static bool HasPhoneId(int phoneId, out PhoneStateValue state)
        {
            foreach (var item in PhoneStateValues)
            {
                if (item.Value.phoneId == phoneId)
                {
                    state = item.Value;
                    return true;
                }
            }
            state = null;
            return false;
        }

        public void GetPicList(bool status, string result, string url, bool isUpload)
        {
            if (status)
            {
                // A reply that has a "result" key is taken as carrying no list, and picDics is
                // left as it was.
                var jsonData = JsonMapper.ToObject<JsonData>(result);
                if (jsonData.ContainsKey("result"))
                {
                    loadPicState = LoadPictureState.End;
                    return;
                }
                // The existing dictionary is reused and cleared, so the list is fully replaced by
                // this reply.
                if (picDics == null)
                    picDics = new Dictionary<int, VideoPicture>();
                else
                    picDics.Clear();
                foreach (var item in jsonData.Keys)
                {
                    // Every entry needs an int "id" and a "name", while "videoName" is optional
                    // and becomes empty when absent. A repeated id makes Add throw before End is
                    // set.
                    if ((jsonData[item]).ContainsKey("videoName"))
                    {
                        picDics.Add((int)jsonData[item]["id"], new VideoPicture()
                        {
                            name = (string)jsonData[item]["name"],
                            videoName = (string)jsonData[item]["videoName"]
                        });
                    }
                    else
                    {
                        picDics.Add((int)jsonData[item]["id"], new VideoPicture()
                        {
                            name = (string)jsonData[item]["name"],
                            videoName = string.Empty
                        });
                    }
                }
                Debug.LogError("加载远程图片结束");
            }
            // End is set on failure as well as success, so it means loading has finished, not that
            // it worked.
            loadPicState = LoadPictureState.End;
        }

    }
}
