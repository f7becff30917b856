/*
 * Plain data holders for items shown on the table. FaPaiData carries one item's ID, direction,
 * motion and timing, along with the touch and phone state it belongs to. FaPai_Internal_L is a
 * smaller set passed between item code. FaPai_Android_Info holds phone-reported fields, with the
 * sizes kept as strings.
 */
using UnityEngine;

namespace LordeTra.Phone
{
    public class FaPaiData
    {
        public int id; //作品的编号
        public int direction; //作品的方向
        public Vector2 speed_t; //作品对应点飞来的速度

        public Vector2 angluarVelocity; //作品本身的旋转

        public float speedFactor;
        public long time;
        public float offset;
        public float x_dir;
        public float y_dir;
        public bool isVideo;

        public int touchId;
        public PhoneStateValue phonestate;
    }

    //作品内部传值
    public class FaPai_Internal_L
    {
        public int id;
        public float offset;
        public float horizontalMove;
        public bool isVideo;
        public PhoneStateValue phonestate;
    }

    //Android实体类对照
    public class FaPai_Android_Info
    {
        public int videostatus;
        public int touchid;
        public string image_width_inch;
        public string image_height_inch;
        public string screen_width_inch;
        public string screen_height_inch;
        public string imei;
    }
}
