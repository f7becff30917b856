/*
 * Drives a full-screen ripple post-effect from phone touches and keeps per-touch phone state in
 * PhoneStateValue.PhoneStateValues. The touch handlers (UpdateTouchByDev, or onTouchMove and
 * onTouchUp) register phones and choose one touch to own the ripple position. They broadcast or
 * send video status JSON through NetManager and queue follow-up work as delegates. UpdateRipple,
 * called once per frame by its owner, runs that queued work and hands the position to
 * PhoneManager. It then emits droplets into a three-slot ring and pushes their state to the
 * material, which OnRenderImage applies to the camera image. Awake must run first, since it builds
 * the droplets, gradient texture and material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using LordeTra.Phone;
using RALNOLIO.Multitouch;

namespace LordeTra.Phone
{
    /// <summary>
    /// Must sit on a GameObject with a Camera, because UpdateShaderParameters reads the camera's
    /// aspect and Unity only calls OnRenderImage on camera objects.
    /// </summary>
    public class RippleEffect : MonoBehaviour, ITouchManager
    {
        private Shader rippleShader;
        private delegate void SynAllImage_DeleGate(ImageShowState imageShowState = ImageShowState.DontChange);
        private delegate void TouchUp();
        /// <summary>
        /// 手机的样式
        /// </summary>
        public PhoneEffectStyle showPhoneStyle;

        /// <summary>
        /// Sampled once in Awake into a 2048-texel gradient texture, so edits made to the curve
        /// after Awake do not reach the shader.
        /// </summary>
        public AnimationCurve waveform = new AnimationCurve
        (
            new Keyframe(0.00f, 0.5f, 0, 0),
            new Keyframe(0.05f, 1.0f, 0, 0),
            new Keyframe(0.15f, 0.1f, 0, 0),
            new Keyframe(0.25f, 0.8f, 0, 0),
            new Keyframe(0.35f, 0.3f, 0, 0),
            new Keyframe(0.45f, 0.6f, 0, 0),
            new Keyframe(0.55f, 0.4f, 0, 0),
            new Keyframe(0.65f, 0.55f, 0, 0),
            new Keyframe(0.75f, 0.46f, 0, 0),
            new Keyframe(0.85f, 0.52f, 0, 0),
            new Keyframe(0.99f, 0.50f, 0, 0)
        );

        [Range(0.01f, 1.0f)]
        public float refractionStrength = 0.5f;

        public Color reflectionColor = Color.gray;

        [Range(0.01f, 1.0f)]
        public float reflectionStrength = 0.7f;

        /// <summary>
        /// Sent to the shader as its reciprocal in _Params1; for example, 1.25 becomes 0.8.
        /// </summary>
        [Range(1.0f, 3.0f)]
        public float waveSpeed = 1.25f;

        /// <summary>
        /// Seconds between timed emissions in UpdateRipple; a value of 0 turns timed emission off.
        /// </summary>
        [Range(0.0f, 2.0f)]
        public float dropInterval = 0.5f;

        /// <summary>
        /// Last pixel position of the owning touch, compared with each new position to decide
        /// whether to queue an image sync.
        /// </summary>
        private Vector2 phonePoint;


        /// <summary>
        /// Set in Awake to the last instance awakened, and null before any Awake has run.
        /// </summary>
        private static RippleEffect m_Me;
        public static RippleEffect me
        {
            get { return m_Me; }
        }

        /// <summary>
        /// Used as a ring: each emit restarts or moves the slot at dropCount modulo 3, which
        /// overwrites the oldest emission.
        /// </summary>
        private Droplet[] droplets;

        private Texture2D gradTexture;

        private Material material;

        /// <summary>
        /// Time gathered toward the next timed emission; the remainder carries over between calls.
        /// </summary>
        private float timer;

        private int dropCount;

        /// <summary>
        /// True while the owning touch is down; it gates timed emission and is passed on to
        /// PhoneManager.
        /// </summary>
        private bool spawn;
        /// <summary>
        /// Position of the owning touch scaled to 0–1 on both axes.
        /// </summary>
        private Vector2 spawnPos;


        /// <summary>
        /// When true, UpdateRipple moves a droplet to spawnPos on every call without restarting its
        /// age, in place of timed emission. StartAnimationEnd sets it, and it is cleared when the
        /// last phone leaves.
        /// </summary>
        private bool updatedByScript;

        private event TouchUp touchUpEvent;
        /// <summary>
        /// Both events are assigned with = rather than +=, so several requests before the next
        /// UpdateRipple collapse into one call, and UpdateRipple clears each one after calling it.
        /// </summary>
        private event SynAllImage_DeleGate synAllImagesEvent;
        /// <summary>
        /// 当前的波纹类
        /// </summary>
        private PhoneEffect m_CurPhoneEffect;

        #region 屏幕参数
        //屏幕分辨率
        private float m_ResolutionX;
        private float m_ResolutionY;
        //屏幕物理分辨率
        private float m_PhysicalScreenWidth;
        private float m_PhysicalScreenHeight;
        //设备序列号
        private string m_DeviceSerialNumber;

        #endregion

        /// <summary>
        /// Writes each droplet as (x times aspect, y, age, 0) plus the tuning fields into the
        /// material. It runs at the end of Awake and of every UpdateRipple, so field changes apply
        /// on the next frame.
        /// </summary>
        private void UpdateShaderParameters()
        {
            var cam = GetComponent<Camera>();
            material.SetVector("_Drop1", droplets[0].MakeShaderParameter(cam.aspect));
            material.SetVector("_Drop2", droplets[1].MakeShaderParameter(cam.aspect));
            material.SetVector("_Drop3", droplets[2].MakeShaderParameter(cam.aspect));
            material.SetColor("_Reflection", reflectionColor);
            material.SetVector("_Params1", new Vector4(cam.aspect, 1, 1 / waveSpeed));
            material.SetVector("_Params2", new Vector4(1, 1 / cam.aspect, refractionStrength, reflectionStrength));
        }

        public void StartAnimationEnd(bool state)
        {
            updatedByScript = state;
        }

        void Awake()
        {
            m_Me = this;
            updatedByScript = false;
            droplets = new Droplet[3];
            droplets[0] = new Droplet();
            droplets[1] = new Droplet();
            droplets[2] = new Droplet();
            // A single row holding alpha only, clamped and bilinear, so the curve can be looked up
            // by a 0–1 coordinate.
            gradTexture = new Texture2D(2048, 1, TextureFormat.Alpha8, false);
            gradTexture.wrapMode = TextureWrapMode.Clamp;
            gradTexture.filterMode = FilterMode.Bilinear;

            for (var i = 0; i < gradTexture.width; i++)
            {
                // x runs from 0 to 2047/2048, so the curve is sampled just short of 1; for
                // example, texel 1024 samples 0.5.
                var x = 1.0f / gradTexture.width * i;
                var a = waveform.Evaluate(x);
                gradTexture.SetPixel(i, 0, new Color(a, a, a, a));
            }

            gradTexture.Apply();
            // The shader must be found under this name at run time for the material to be built.
            rippleShader = Shader.Find("PQ/RippleShader");
            material = new Material(rippleShader);
            // DontSave keeps this runtime material out of saved scenes.
            material.hideFlags = HideFlags.DontSave;
            material.SetTexture("_GradTex", gradTexture);

            spawn = false;
            //便携式显示
            m_CurPhoneEffect = null;
            UpdateShaderParameters();
        }
        #region 每帧更新

        /// <summary>
        /// Ends the current effect and clears it, so the next UpdateRipple looks up the effect
        /// component again; it runs only through touchUpEvent.
        /// </summary>
        void ExitPhoneEffect()
        {

            if (m_CurPhoneEffect != null)
            {

                m_CurPhoneEffect.Effect_Exit();
                m_CurPhoneEffect = null;
            }

        }
        /// <summary>
        /// Handles one touch report, where hasBox true means the touch is present and false means
        /// it is gone. A touch seen for the first time is only registered and broadcast as "2+"
        /// plus its id, and its position is used from its next report on.
        /// </summary>
        public void UpdateTouchByDev(bool hasBox, int touchId, float x, float y)
        {
            if (hasBox)
            {


                if (PhoneStateValue.PhoneStateValues.ContainsKey(touchId))
                {
                    // A touch already marked TTP_Phone_Up is not moved; its "2+" status is
                    // broadcast again instead.
                    if (PhoneStateValue.PhoneStateValues[touchId].showEffect != PhoneStateValue.Command.TTP_Phone_Up)
                    {
                        // Saves the state the touch had before playback, but only when it is not
                        // already playing, so repeated reports do not overwrite it with
                        // TTP_Play_Video.
                        if (PhoneStateValue.PhoneStateValues[touchId].showEffect != PhoneStateValue.Command.TTP_Play_Video)
                        {
                            PhoneStateValue.PhoneStateValues[touchId].entry_show_effect = PhoneStateValue.PhoneStateValues[touchId].showEffect;
                        }
                        PhoneStateValue.PhoneStateValues[touchId].showEffect = PhoneStateValue.Command.TTP_Play_Video;

                        // DEFUALTTOUCHID is the value the code resets to when no phones remain. The first
                        // active touch after that owns the ripple, and other touches only update
                        // their own state.
                        if (PhoneStateValue.spawnPosTouchId == PhoneStateValue.DEFUALTTOUCHID)
                        {
                            PhoneStateValue.spawnPosTouchId = touchId;
                        }
                        if (touchId == PhoneStateValue.spawnPosTouchId)
                        {
                            Vector2 p = RippleEffect.remaptouch(x, y);
                            Debug.Log("坐标点：" + p);
                            // Queues an image sync only when the position changed, so a resting
                            // phone does not trigger one on every report.
                            if (this.phonePoint.x != p.x || this.phonePoint.y != p.y)
                            {
                                this.synAllImagesEvent = new SynAllImage_DeleGate(FaPaiMgr.me.ImagesSynAll);
                            }
                            this.phonePoint = p;
                            // For example, pixel (1920, 1080) gives spawnPos (0.5, 0.5);
                            // UpdateRipple scales it back by the same numbers for PhoneManager.
                            this.spawnPos = new Vector2(phonePoint.x / 3840f, phonePoint.y / 2160f);
                            this.spawn = true;
                        }
                    }
                    else
                    {
                        //已经反馈状态了，系统错误了
                        JsonData data = new JsonData();
                        data["videostatus"] = "2+" + touchId;
                        NetManager.me.BroadcastVideoState(data);
                    }
                }
                else
                {
                    JsonData data = new JsonData();
                    data["videostatus"] = "2+" + touchId;
                    PhoneStateValue phoneValues = new PhoneStateValue();
                    PhoneStateValue.PhoneStateValues.Add(touchId, phoneValues);
                    NetManager.me.BroadcastVideoState(data);
                }
            }
            else
            {
                if (PhoneStateValue.PhoneStateValues.ContainsKey(touchId))
                {
                    // Status 4 goes only to the phone stored in this entry; then the entry is
                    // removed and FaPaiMgr is told.
                    PhoneStateValue.PhoneStateValues[touchId].showEffect = PhoneStateValue.Command.TTP_Phone_Up;
                    JsonData data = new JsonData();
                    data["videostatus"] = 4;
                    NetManager.me.SendToClientByNet(data, PhoneStateValue.PhoneStateValues[touchId].phoneId);
                    FaPaiMgr.me.OnPhoneUp(PhoneStateValue.PhoneStateValues[touchId].phoneId);
                    PhoneStateValue.PhoneStateValues.Remove(touchId);
                    // When the spawn owner leaves, the next report of a remaining phone takes the
                    // ripple over. The ripple is reset only when the last phone is gone, and the
                    // effect exit waits for the next UpdateRipple through touchUpEvent.
                    if (touchId == PhoneStateValue.spawnPosTouchId)
                    {
                        PhoneStateValue.spawnPosTouchId = PhoneStateValue.DEFUALTTOUCHID;
                    }
                    if (PhoneStateValue.PhoneStateValues.Count <= 0)
                    {
                        this.spawn = false;
                        PhoneStateValue.spawnPosTouchId = PhoneStateValue.DEFUALTTOUCHID;
                        this.updatedByScript = false;
                        touchUpEvent = new TouchUp(ExitPhoneEffect);
                    }
                }
            }
        }

        /// <summary>
        /// The order of steps is: resolve the effect, run the queued exit and sync, update the
        /// phone, emit, age the droplets, then push everything to the shader.
        /// </summary>
        public void UpdateRipple(PhoneManager phoneManager)
        {

            // Looked up lazily from Boot.me.phoneManager by showPhoneStyle; any other style leaves
            // it null, and the lookup repeats on every call.
            if (m_CurPhoneEffect == null)
            {
                //选择其中的波纹
                if (showPhoneStyle == PhoneEffectStyle.Zou)
                {
                    m_CurPhoneEffect = Boot.me.phoneManager.GetComponent<Z_PhoneEffect>();
                }
                else if (showPhoneStyle == PhoneEffectStyle.Liu)
                {
                    m_CurPhoneEffect = Boot.me.phoneManager.GetComponent<L_PhoneEffect>();
                }
            }
            // The queued exit runs before PhoneManager is updated, so on that same call
            // PhoneManager receives a null effect and spawn set to false.
            if (touchUpEvent != null)
            {
                touchUpEvent();
                touchUpEvent = null;
            }
            if (this.synAllImagesEvent != null)
            {
                synAllImagesEvent();
                synAllImagesEvent = null;
            }
            //手机波纹以及部分逻辑
            phoneManager.UpdatePhoneWithRipple(new Vector2(spawnPos.x * 3840, spawnPos.y * 2160), spawn, m_CurPhoneEffect);

            // Emission
            if (this.updatedByScript)
            {
                EmitPosWithoutTime(spawnPos);
            }
            else if (spawn && dropInterval > 0)
            {
                timer += Time.deltaTime;

                // Emits one droplet per whole interval elapsed: with dropInterval 0.5 and timer
                // 1.2, two are emitted and 0.2 carries over.
                while (timer > dropInterval)
                {
                    EmitWithPos(spawnPos);
                    timer = timer - dropInterval;
                }
            }

            // Advance timers.
            foreach (var drop in droplets)
                drop.Update();
            UpdateShaderParameters();
            // Keeps dropCount small; the emit methods use it modulo 3, so wrapping 3 back to 0
            // does not change which slot comes next.
            if (dropCount >= droplets.Length)
            {
                dropCount = 0;
            }
        }
        #endregion
        #region 猜测是摄像头出水波纹
        /// <summary>
        /// Unity calls this after the camera renders, and the whole frame is drawn through the
        /// ripple material.
        /// </summary>
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, material);
        }

        /// <summary>
        /// 水滴发射
        /// </summary>
        public void Emit()
        {
            // Restarts the next ring slot at a random 0–1 position.
            droplets[dropCount++ % droplets.Length].Reset();
        }

        public void EmitWithPos(Vector2 pos)
        {
            droplets[dropCount++ % droplets.Length].ResetWithPos(pos);
        }

        /// <summary>
        /// Moves the next slot to pos but keeps its age, so its wave does not restart.
        /// </summary>
        public void EmitPosWithoutTime(Vector2 pos)
        {
            droplets[dropCount++ % droplets.Length].EmitPosWithoutTime(pos);
        }
        #endregion


        #region 触摸框用的屏幕参数
        public float ResolutionX
        {
            get { return m_ResolutionX; }
            set { m_ResolutionX = value; }
        }
        public float ResolutionY
        {
            get { return m_ResolutionY; }
            set { m_ResolutionY = value; }
        }
        public float PhysicalScreenWidth
        {
            get { return m_PhysicalScreenWidth; }
            set { m_PhysicalScreenWidth = value; }
        }
        public float PhysicalScreenHeight
        {
            get { return m_PhysicalScreenHeight; }
            set { m_PhysicalScreenHeight = value; }
        }
        /// <summary>
        /// 设备的序列号
        /// </summary>
        public string DeviceSerialNumber
        {
            get { return m_DeviceSerialNumber; }
            set
            {
                m_DeviceSerialNumber = value;
                Debug.Log("设置触摸框序列号");
                // Takes everything after the first four characters as the table id; for example,
                // "ABCD0012" gives 12. Shorter or non-numeric input makes Substring or int.Parse
                // throw, after m_DeviceSerialNumber has already been set.
                NetManager.me.tableId = int.Parse(value.Substring(4));
                Debug.Log("触摸框id: " + NetManager.me.tableId);
            }
        }

        #endregion

        /// <summary>
        /// Both overloads flip y against 2160 and leave x unchanged; for example, y 160 becomes
        /// 2000.
        /// </summary>
        private static Vector2 remaptouch(TouchEventArgs e)
        {
            Vector2 p = new Vector2((float)e.X, (float)e.Y);
            p.y = 2160 - p.y;
            return p;
        }

        private static Vector2 remaptouch(double x, double y)
        {
            Vector2 p = new Vector2((float)x, (float)y);
            p.y = 2160 - p.y;
            return p;
        }
        #region xml中发送过来的触摸坐标
        /// <summary>
        /// While this is false, onTouchMove ignores all input.
        /// </summary>
        public static bool hasCameraDevice = true;

        /// <summary>
        /// Follows the same flow as the present case of UpdateTouchByDev, but uses p as given
        /// rather than flipped and checks extra gates before changing any state.
        /// </summary>
        public void onTouchMove(int id, float w, float h, Vector2 p)
        {

            if (ResourceMgr._Instance.IsBlockingEffect || !FrameStateMgr._Instance.IsMainOceanScene || !hasCameraDevice)
            {
                return;
            }

            if (PhoneStateValue.PhoneStateValues.ContainsKey(id))
            {
                if (PhoneStateValue.PhoneStateValues[id].showEffect != PhoneStateValue.Command.TTP_Phone_Up)
                {
                    if (PhoneStateValue.PhoneStateValues[id].showEffect != PhoneStateValue.Command.TTP_Play_Video)
                    {
                        PhoneStateValue.PhoneStateValues[id].entry_show_effect = PhoneStateValue.PhoneStateValues[id].showEffect;
                    }
                    PhoneStateValue.PhoneStateValues[id].showEffect = PhoneStateValue.Command.TTP_Play_Video;

                    if (PhoneStateValue.spawnPosTouchId == PhoneStateValue.DEFUALTTOUCHID)
                    {
                        PhoneStateValue.spawnPosTouchId = id;
                    }
                    if (id == PhoneStateValue.spawnPosTouchId)
                    {
                        if (this.phonePoint.x != p.x || this.phonePoint.y != p.y)
                        {
                            this.synAllImagesEvent = new SynAllImage_DeleGate(FaPaiMgr.me.ImagesSynAll);
                        }
                        this.phonePoint = p;
                        this.spawnPos = new Vector2(phonePoint.x / 3840f, phonePoint.y / 2160f);
                        this.spawn = true;

                    }
                }
                else
                {
                    //已经反馈状态了，系统错误了
                    JsonData data = new JsonData();
                    data["videostatus"] = "2+" + id;
                    NetManager.me.BroadcastVideoState(data);
                }
            }
            else
            {
                // An unknown contact is registered only when w is over 90 and h is over 200;
                // smaller contacts are dropped. Registration also calls
                // ResourceMgr.UpdateGrassRemove for the id.
                if (w > 90f && h > 200f)
                {
                    //关闭先丑普通的草人
                    JsonData data = new JsonData();
                    data["videostatus"] = "2+" + id;
                    ResourceMgr._Instance.UpdateGrassRemove(id);
                    PhoneStateValue phoneValues = new PhoneStateValue();
                    PhoneStateValue.PhoneStateValues.Add(id, phoneValues);
                    NetManager.me.BroadcastVideoState(data);
                }

            }
        }

        /// <summary>
        /// Same release flow as UpdateTouchByDev with hasBox false, except that status 4 is sent to
        /// client id -999 rather than to the entry's phoneId.
        /// </summary>
        public void onTouchUp(int id)
        {
            if (PhoneStateValue.PhoneStateValues.ContainsKey(id))
            {
                PhoneStateValue.PhoneStateValues[id].showEffect = PhoneStateValue.Command.TTP_Phone_Up;
                JsonData data = new JsonData();
                data["videostatus"] = 4;
                NetManager.me.SendToClientByNet(data, -999);
                FaPaiMgr.me.OnPhoneUp(PhoneStateValue.PhoneStateValues[id].phoneId);
                PhoneStateValue.PhoneStateValues.Remove(id);
                if (id == PhoneStateValue.spawnPosTouchId)
                {
                    PhoneStateValue.spawnPosTouchId = PhoneStateValue.DEFUALTTOUCHID;
                }
                if (PhoneStateValue.PhoneStateValues.Count <= 0)
                {
                    this.spawn = false;
                    PhoneStateValue.spawnPosTouchId = PhoneStateValue.DEFUALTTOUCHID;
                    this.updatedByScript = false;
                    touchUpEvent = new TouchUp(ExitPhoneEffect);
                }
            }
        }

        public void onTouchDown(TouchEventArgs e)
        {
            Debug.Log("down： " + e.TouchID);
        }

        public void onTouchFrameEnd()
        {

        }

        /// <summary>
        /// The touch client calls these on its socket thread, so the work is queued here and run
        /// by Update on the main thread.
        /// </summary>
        private readonly List<Action> socketTouches = new List<Action>();

        public void onTouchMove(TouchEventArgs e)
        {
            Vector2 p = remaptouch(e);
            lock (socketTouches)
            {
                socketTouches.Add(() => onTouchMove(e.TouchID, e.Width, e.Height, p));
            }
        }

        public void onTouchUp(TouchEventArgs e)
        {
            lock (socketTouches)
            {
                socketTouches.Add(() => onTouchUp(e.TouchID));
            }
        }

        void Update()
        {
            Action[] touches;
            lock (socketTouches)
            {
                touches = socketTouches.ToArray();
                socketTouches.Clear();
            }
            foreach (Action touch in touches)
            {
                touch();
            }
        }
        #endregion
        /// <summary>
        /// Holds one ripple's 0–1 position and its age in seconds, both of which
        /// MakeShaderParameter passes on.
        /// </summary>
        private class Droplet
        {
            private Vector2 position;
            private float time;

            public Droplet()
            {
                // Starts at 1000 seconds rather than 0, so a slot that was never emitted does not
                // begin at age zero like a fresh drop.
                time = 1e3f;
            }

            public void Reset()
            {
                position = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
                time = 0;
            }

            public void ResetWithPos(Vector2 pos)
            {
                position = pos;
                time = 0;
            }

            public void EmitPosWithoutTime(Vector2 pos)
            {
                position = pos;
            }

            /// <summary>
            /// Ages every slot, emitted or not, once per UpdateRipple.
            /// </summary>
            public void Update()
            {
                time += Time.deltaTime;
            }

            public Vector4 MakeShaderParameter(float aspect)
            {
                // x is multiplied by the camera aspect, matching the aspect sent in _Params1.
                return new Vector4(position.x * aspect, position.y, time, 0);
            }
        }
    }
}
