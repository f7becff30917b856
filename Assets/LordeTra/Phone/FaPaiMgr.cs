/*
 * Keeps one lazily created manager for cards (images or videos) that phones deal onto a table UI,
 * and keeps the cards' positions in step with the phones over the network. Phone input reaches
 * SetData, which either queues flick data or stores the latest drag data and sets the fapai flag.
 * Each frame, Update runs pending resets and drag-end requests, then moves and animates every
 * card, then turns at most one pending item into a card. Sync methods turn a card's rect into
 * inch-based size and offsets relative to the phone and send them to that phone. SetPaiRoot must
 * run before Update or any other method that uses the root, phone manager or card list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LitJson;
using UnityEngine;
namespace LordeTra.Phone
{
    public class FaPaiMgr
    {
        static FaPaiMgr m_me;
        /// <summary>
        /// Sentinel value -1000 means no drag-end is pending; any other value makes the next Update
        /// destroy the card being dragged.
        /// </summary>
        public int pai_touch_move_end = -1000;
        

        Transform paiRoot;

        PhoneManager phoneManager;
        /// <summary>
        /// Set by SetData and cleared by Update after one item has been processed, so at most one
        /// card action happens per frame.
        /// </summary>
        public bool fapai;
        /// <summary>
        /// Flick data waits here in arrival order; Update dequeues one item each time fapai is set,
        /// and any others stay queued until fapai is set again.
        /// </summary>
        public Queue<FaPaiData> paiDatas;
        /// <summary>
        /// Latest drag data; a newer value replaces an older one that Update has not yet used.
        /// </summary>
        public FaPai_Internal_L paiData_Ls;   

        /// <summary>
        /// Card currently being dragged from drag data; a later flick is handed to it and releases
        /// it.
        /// </summary>
        FaPaiAnimation curAnimation;

        /// <summary>
        /// Cache for SendImageSyn, so the card list is scanned only when a different rect is
        /// synced.
        /// </summary>
        public FaPaiAnimation curSynImage;
        /// <summary>
        /// One reused message object; each SendImageSyn call overwrites every key before sending.
        /// </summary>
        JsonData curSynImageData;
        /// <summary>
        /// Once true, Update stops calling CheckEffectShowState until effects are turned off, which
        /// resets it.
        /// </summary>
        bool checkEffectShowState;
        /// <summary>
        /// Creates the instance on first access; the instance is not usable until SetPaiRoot has
        /// been called.
        /// </summary>
        public static FaPaiMgr me
        {
            get
            {
                if (m_me == null)
                {
                    m_me = new FaPaiMgr();
                }
                return m_me;
            }
        }
        /// <summary>
        /// When not empty, the next Update passes it to RemoveAllImages and then clears it, so a
        /// request made from anywhere runs once.
        /// </summary>
        public string reset_image_event = string.Empty;
        SelectLineType scanLineImage;
        List<FaPaiAnimation> faPaiAnimations;
        /// <summary>
        /// 设置控件参数
        /// </summary>

        public void SetPaiRoot(Transform t,PhoneManager _phoneManager)
        {
            // Resets all per-session state, so calling this again starts with an empty card list
            // and queue and drops the old card objects without destroying them.
            faPaiAnimations = new List<FaPaiAnimation>();
            paiRoot = t;
            phoneManager = _phoneManager;
            paiDatas = new Queue<FaPaiData>();
            paiData_Ls = null;
            pai_touch_move_end = -1000;
            reset_image_event = string.Empty;
            checkEffectShowState = false;
            curSynImageData = new JsonData();
            // The scan line is a sibling of the card root, found by name under the root's parent,
            // and starts hidden.
            scanLineImage = paiRoot.parent.Find("ScanLineImage").GetComponent<SelectLineType>();
            scanLineImage.gameObject.SetActive(false);
        }
        /// <summary>
        /// Runs when a phone is lifted: the dragged card is destroyed at once, whichever phone it
        /// came from.
        /// </summary>
        public void OnPhoneUp(int phoneId)
        {
            if (curAnimation != null)
            {
                GameObject.DestroyImmediate(curAnimation.rectTransform.gameObject);
                faPaiAnimations.Remove(curAnimation);
                curAnimation = null;
            }
            if (faPaiAnimations != null && faPaiAnimations.Count > 0)
            {
                // Iterates backwards, so a PhoneMoved call that removes its card from the list
                // would not skip the next entry.
                for (int i = faPaiAnimations.Count - 1; i >= 0; --i)
                {
                    if (faPaiAnimations[i].phoneStateValue.phoneId == phoneId)
                    {
                        faPaiAnimations[i].PhoneMoved();
                    }
                }
            }
            // The video player is shared by all cards, so it is paused even when the lifted phone
            // had no video card.
            if (FaPaiAnimation.s_GpuVideoPlayer != null)
            {
                FaPaiAnimation.s_GpuVideoPlayer.Pause();
                FaPaiAnimation.s_GpuVideoPlayer.transform.GetChild(0).gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Compares each card's IMEI with the first entry of PhoneStateValues. A card from any
        /// other phone triggers a reset message to that phone and then the removal of every card.
        /// Otherwise each phone in the Stay_Standard state loses its own cards.
        /// </summary>
        void CheckEffectShowState()
        {
            List<KeyValuePair<int, PhoneStateValue>> phoneStateValues = PhoneStateValue.PhoneStateValues.ToList();
            bool phonePlay = false;
            foreach (FaPaiAnimation fapai in faPaiAnimations)
            {
                if (fapai.phoneStateValue.IMEI != phoneStateValues[0].Value.IMEI)
                {
                    phonePlay = true;
                    JsonData faPaiF = new JsonData();
                    faPaiF["reset"] = string.Empty;
                    NetManager.me.SendToClientByNet(faPaiF, fapai.phoneStateValue.phoneId);
                }
            }
            // The flag is set only when a branch matches; if nothing matches, the check runs again
            // on the next frame.
            if (phonePlay)
            {
                RemoveAllImages("all");
                checkEffectShowState = true;
            }
            else
            {
                // Each Stay_Standard phone gets a removal key such as "3|IMEI", the format
                // RemoveAllImages splits on '|'.
                foreach (KeyValuePair<int, PhoneStateValue> keyValue in phoneStateValues)
                {
                    if (keyValue.Value.entry_show_effect == PhoneStateValue.Command.PTT_Stay_Standard)
                    {
                        checkEffectShowState = true;
                        RemoveAllImages($"{keyValue.Value.phoneId}|{keyValue.Value.IMEI}");
                    }
                    else if (keyValue.Value.entry_show_effect == PhoneStateValue.Command.PTT_Entry_No_Video)
                    {
                        checkEffectShowState = true;
                    }
                }
            }
        }
        /// <summary>
        /// Destroys every card with OnDestory(true), whereas the "all" path of RemoveAllImages
        /// passes false.
        /// </summary>
        public void DestoryImmediately()
        {
            if (faPaiAnimations != null && faPaiAnimations.Count > 0)
            {
                // Walking from the end means RemoveAt never shifts an index that has not been
                // visited yet.
                for (int i = faPaiAnimations.Count - 1; i >= 0; --i)
                {
                    faPaiAnimations[i].OnDestory(true);
                    faPaiAnimations.RemoveAt(i);
                }
            }
            curAnimation = null;
            faPaiAnimations.Clear();
        }
            /// <summary>
            /// phoneInfo is either "all" or "phoneId|IMEI", for example "3|8612...". Cards whose
            /// IMEI matches are destroyed. If any card's phoneId matches, the dragged card is
            /// forgotten and the shared video player is stopped and released.
            /// </summary>
            void RemoveAllImages(string phoneInfo)
        {
            if (phoneInfo.Equals("all"))
            {
                if (faPaiAnimations != null && faPaiAnimations.Count > 0)
                {
                    for (int i = faPaiAnimations.Count - 1; i >= 0; --i)
                    {
                        faPaiAnimations[i].OnDestory(false);
                        faPaiAnimations.RemoveAt(i);
                    }
                }
                curAnimation = null;
            }
            else
            {
                if (faPaiAnimations != null && faPaiAnimations.Count > 0)
                {
                    bool phoneHadCards=false;
                    string[] phoneInfoParts = phoneInfo.Split('|');
                    // If the id does not parse, phoneId stays -1 and IMEI stays a single space, so
                    // only cards that carry those exact values can match.
                    int phoneId = -1;
                    string IMEI = " ";
                    if (int.TryParse(phoneInfoParts[0], out phoneId))
                        IMEI = phoneInfoParts[1];
                    // phoneStateValue is read before any removal, so a card removed in this pass
                    // still counts for phoneHadCards.
                    for (int i = faPaiAnimations.Count - 1; i >= 0; --i)
                    {
                        PhoneStateValue phoneStateValue = faPaiAnimations[i].phoneStateValue;
                        if (phoneStateValue.IMEI == IMEI)
                        {
                            faPaiAnimations[i].OnDestory(false);
                            faPaiAnimations.RemoveAt(i);
                        }
                        if (phoneStateValue.phoneId==phoneId)
                        {
                            phoneHadCards = true;
                        }
                    }
                    if (phoneHadCards)
                    {
                        curAnimation = null;
                        if (FaPaiAnimation.s_GpuVideoPlayer != null)
                        {
                            FaPaiAnimation.s_GpuVideoPlayer.Stop();
                        }
                        FaPaiAnimation.s_GpuVideoPlayer = null;
                    }
                }
            }
        }
        /// <summary>
        /// Order matters: resets and drag-end run first, the effects-off check can clear everything
        /// and return early, and only then are cards updated and new input handled.
        /// </summary>
        public void Update(float dt)
        {
            if (!string.IsNullOrEmpty(reset_image_event))
            {
                RemoveAllImages(reset_image_event);
                reset_image_event = string.Empty;
            }

            // Any value other than the sentinel ends the drag, so the value set from outside is
            // never read as a number here.
            if (pai_touch_move_end != -1000)
            {
                pai_touch_move_end = -1000;

                if (curAnimation!=null&& curAnimation.rectTransform)
                {
                    curAnimation.OnDestory(true);
                    faPaiAnimations.Remove(curAnimation);
                    curAnimation = null;
                }
            }
            // With effects off, all pending input is dropped and the effect check is reset, so it
            // runs again once effects return. Cards other than the dragged one stay in the list
            // but are not updated.
            if (!phoneManager.showeffect)
            {
                if (curAnimation != null)
                {
                    curAnimation.OnDestory(false);
                    faPaiAnimations.Remove(curAnimation);
                    curAnimation = null;
                }
                pai_touch_move_end = -1000;
                checkEffectShowState = false;
                fapai = false;
                paiDatas.Clear();
                paiData_Ls = null;

                return;
            }
            if (!checkEffectShowState)
                CheckEffectShowState();
            // Each card first gets the phone's current position, so cards that follow the phone
            // use this frame's position.
            foreach (FaPaiAnimation faPaiAnimation in faPaiAnimations)
            {
                faPaiAnimation.UpdateOriginPos(phoneManager.rectTransform.anchoredPosition);
                faPaiAnimation.Update(dt);
            }
            // Flicks win over drag data: drag data is used only when the flick queue is empty.
            if (fapai)
            {
                if (paiDatas.Count > 0)
                    GetPaiData(paiDatas.Dequeue());
                else
                    GetPaiDataMove(paiData_Ls);
                fapai = false;
            }
        }
        /// <summary>
        /// 单张图片同步
        /// </summary>
        /// <param name="rect"></param>
        public void SendImageSyn(RectTransform rect, ImageShowState imageShowState= ImageShowState.DontChange)
        {
            // In the main ocean scene, nothing is sent while effects are off; in other scenes it
            // is still sent.
            if (FrameStateMgr._Instance.IsMainOceanScene && !phoneManager.showeffect)
                return;
                if (curSynImage == null || curSynImage.rectTransform != rect)
            {
                foreach (FaPaiAnimation faPaiAnimation in faPaiAnimations)
                {
                    if (faPaiAnimation.rectTransform == rect)
                    {
                        curSynImage = faPaiAnimation;
                        break;
                    }
                }
            }
            if (curSynImage != null&&!curSynImage.m_IsVideo)
            {
                // Size in inches is scale times rect size divided by TableDPI; for example, scale
                // 1.5 and width 200 with a TableDPI of 100 gives "3.000".
                float value = curSynImage.rectTransform.localScale.x * curSynImage.rectTransform.sizeDelta.x / PhoneStateValue.TableDPI;
                curSynImageData["width"] = value.ToString("f3");
                value = curSynImage.rectTransform.localScale.y * curSynImage.rectTransform.sizeDelta.y / PhoneStateValue.TableDPI;
                curSynImageData["height"] = value.ToString("f3");
                // Screen.width / 2 is integer division. With a width of 1920, card x 100 and phone
                // x 560, the offset is 100+960-560 = 500 px, or "5.000" at a TableDPI of 100.
                value = (curSynImage.rectTransform.anchoredPosition.x + Screen.width / 2 - phoneManager.rectTransform.anchoredPosition.x) / PhoneStateValue.TableDPI;
                curSynImageData["offset_x"] = value.ToString("f3");
                // The y offset is negated, so a card above the phone's reference point gives a
                // negative offset_y.
                value = (-(curSynImage.rectTransform.anchoredPosition.y + Screen.height / 2 - phoneManager.rectTransform.anchoredPosition.y)) / PhoneStateValue.TableDPI;
                curSynImageData["offset_y"] = value.ToString("f3");
                curSynImageData["imageid"] = curSynImage.imageId;
                curSynImageData["image_state"] = (int)imageShowState;
                NetManager.me.SynSendToClientByNet(curSynImageData, curSynImage.phoneStateValue.phoneId);
            }
        }

        /// <summary>
        /// Sends one new message for each card that is fired and not a video, each to its own
        /// card's phone.
        /// </summary>
        public void ImagesSynAll(ImageShowState imageShowState = ImageShowState.DontChange)
        {
            if (!phoneManager.showeffect)
                return;
            foreach (FaPaiAnimation faPaiAnimation in faPaiAnimations)
            {
                if (faPaiAnimation.fired&& !faPaiAnimation.m_IsVideo)
                {
                    JsonData imageSynData = new JsonData();
                    float value = faPaiAnimation.rectTransform.localScale.x * faPaiAnimation.rectTransform.sizeDelta.x / PhoneStateValue.TableDPI;
                    imageSynData["width"] = value.ToString("f3");
                    value = faPaiAnimation.rectTransform.localScale.y * faPaiAnimation.rectTransform.sizeDelta.y / PhoneStateValue.TableDPI;
                    imageSynData["height"] = value.ToString("f3");
                    value = (faPaiAnimation.rectTransform.anchoredPosition.x + Screen.width / 2 - phoneManager.rectTransform.anchoredPosition.x) / PhoneStateValue.TableDPI;
                    imageSynData["offset_x"] = value.ToString("f3");
                    value = (-(faPaiAnimation.rectTransform.anchoredPosition.y + Screen.height / 2 - phoneManager.rectTransform.anchoredPosition.y)) / PhoneStateValue.TableDPI;
                    imageSynData["offset_y"] = value.ToString("f3");
                    imageSynData["imageid"] = faPaiAnimation.imageId;
                    imageSynData["image_state"] = (int)imageShowState;
                    NetManager.me.SynSendToClientByNet(imageSynData, faPaiAnimation.phoneStateValue.phoneId);
                }
            }
        }

        void SendImageSynSpecial(RectTransform rect,int id, ImageShowState imageShowState= ImageShowState.DontChange)
        {
            // With effects off, tweens targeting this rect are killed and it is hidden, which
            // stops a running scan line partway.
            if (!phoneManager.showeffect)
            {//先表示杀掉DOTween操作
                DOTween.Kill(rect);
                rect.gameObject.SetActive(false);
                return;
            }
            JsonData imageSynData = new JsonData();
            if (rect != null)
            {
                // Only the x scale and width are used here, so height is sent with the same value
                // as width.
                float value = rect.localScale.x * rect.sizeDelta.x / PhoneStateValue.TableDPI;
                imageSynData["width"] = value.ToString("f3");
                imageSynData["height"] = value.ToString("f3");
                value = (rect.anchoredPosition.x + Screen.width / 2 - phoneManager.rectTransform.anchoredPosition.x) / PhoneStateValue.TableDPI;
                imageSynData["offset_x"] = value.ToString("f3");
                value = (-(rect.anchoredPosition.y + Screen.height / 2 - phoneManager.rectTransform.anchoredPosition.y)) / PhoneStateValue.TableDPI;
                imageSynData["offset_y"] = value.ToString("f3");
                imageSynData["imageid"] = id;
                imageSynData["image_state"] = (int)imageShowState;
                // Sent without a phone id, unlike the per-card syncs.
                NetManager.me.SynSendToClientByNet(imageSynData);
            }
        }
        /// <summary>
        /// Builds the message from values given by the caller, without a height field, and sends it
        /// without a phone id.
        /// </summary>
        void SendImageSynSpecial( int id,float width,float offset_x ,float offset_y , ImageShowState imageShowState= ImageShowState.DontChange)
        {
            JsonData imageSynData = new JsonData();
                imageSynData["width"] = width.ToString("f3");
                imageSynData["offset_x"] = offset_x.ToString("f3");
                imageSynData["offset_y"] = offset_y.ToString("f3");
                imageSynData["imageid"] = id;
                imageSynData["image_state"] = (int)imageShowState;
            NetManager.me.SynSendToClientByNet(imageSynData);
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        public void SetData(object data)
        {
            // Input that arrives while effects are off is dropped, not queued.
            if (!phoneManager.showeffect)
                return;
            // Both payload types are tested with is/as, so they are reference types; any other
            // type is ignored and fapai is not set.
            if (data is FaPai_Internal_L)
            {
                me.paiData_Ls = data as FaPai_Internal_L;
                me.fapai = true;
            }
            else if (data is FaPaiData)
            {
                me.paiDatas.Enqueue(data as FaPaiData);
                me.fapai = true;
            }
        }

        /// <summary>
        /// 发牌
        /// </summary>
        public void GetPaiData(FaPaiData faPaiData)
        {

            // curData refers to the same object as faPaiData, so the speed fields below are
            // written into the caller's object.
            FaPaiData curData = faPaiData;
            // The phone's y direction is negated before it becomes the card's velocity.
            Vector2 flickDirection = new Vector2(faPaiData.x_dir, -faPaiData.y_dir);
            // A random factor from 1.2 to 1.8 scales the flick, so equal flicks throw cards at
            // different speeds.
            curData.speed_t = flickDirection * UnityEngine.Random.Range(1.2f, 1.8f);
            curData.speedFactor = 1.5f;
            // If a card is being dragged, the flick releases it with this velocity instead of
            // spawning a new card.
            if (curAnimation != null)
            {
                curAnimation.SetFaPaiData(curData);
                curAnimation = null;
            }
            else
            {
                GameObject prefabs;
                if (!curData.isVideo)
                    prefabs = Resources.Load<GameObject>("Prefabs/Pai");
                else
                    prefabs = Resources.Load<GameObject>("Prefabs/PaiWithVideo");

                GameObject g = GameObject.Instantiate(prefabs, paiRoot);
               
                RectTransform rectTransform = g.GetComponent<RectTransform>();
                // The card starts at the phone's position, moved by half the screen and down by
                // offset times the phone height; for example, offset 0.5 and phoneSize.y 400
                // lowers it by 200 px.
                rectTransform.anchoredPosition = phoneManager.rectTransform.anchoredPosition - new Vector2(Screen.width / 2, Screen.height / 2 + curData.offset * phoneManager.phoneSize.y);

                FaPaiAnimation faPaiAnimation = new FaPaiAnimation(g.GetComponent<RectTransform>(), curData, null);
                faPaiAnimation.imageId = curData.id;
                faPaiAnimation.phoneStateValue = curData.phonestate;
               
                faPaiAnimation.ShowImage();
               
                faPaiAnimation.TweenScale();

                // Spawned flick cards are never kept as curAnimation, so later drag data creates a
                // separate card.
                faPaiAnimations.Add(faPaiAnimation);
            }
        }

        /// <summary>
        /// Drag data updates the card being dragged; if there is none, it creates one unless a card
        /// with the same id already exists.
        /// </summary>
        public void GetPaiDataMove(FaPai_Internal_L faPai_Internal_L)
        {
            if (curAnimation != null)
            {
                curAnimation.rectTransform.gameObject.SetActive(true);
                curAnimation.SetFaPai_LData(faPai_Internal_L);
            }
            else
            {
                // Returning on a matching id stops repeated drag packets from creating a second
                // card for an image that is already shown.
                for (int i = 0; i < faPaiAnimations.Count; i++)
                {
                    if (faPaiAnimations[i].imageId == faPai_Internal_L.id)
                        return;
                }

                GameObject prefabs;
                if (!faPai_Internal_L.isVideo)
                    prefabs = Resources.Load<GameObject>("Prefabs/Pai");
                else
                    prefabs = Resources.Load<GameObject>("Prefabs/PaiWithVideo");

                FaPai_Internal_L curData = faPai_Internal_L;
                GameObject g = GameObject.Instantiate(prefabs, paiRoot);
                RectTransform rectTransform = g.GetComponent<RectTransform>();
                // The spawn offset uses the phone's reported screen height: with
                // screen_height_inch 6 and a TableDPI of 100, offset 1 lowers the card by 6/2*100
                // = 300 px.
                rectTransform.anchoredPosition = phoneManager.rectTransform.anchoredPosition - new Vector2(Screen.width / 2,Screen.height / 2+ curData.offset*curData.phonestate.screen_height_inch/2f*PhoneStateValue.TableDPI);
                FaPaiAnimation faPaiAnimation = new FaPaiAnimation(g.GetComponent<RectTransform>(), null, curData);
                // Storing the new card as curAnimation makes later drag data move it and a later
                // flick release it.
                this.curAnimation = faPaiAnimation;
                faPaiAnimation.imageId = curData.id;
                faPaiAnimation.phoneStateValue = curData.phonestate;
                curAnimation.ShowImage();
                faPaiAnimations.Add(faPaiAnimation);
            }
        }

       /// <summary>
       /// Runs only when the first phone state is Stay_Standard; the scan line moves linearly from
       /// y -1060 to 1040 in 2 s.
       /// </summary>
       public void DOHighLineSyn()
        {
            List<KeyValuePair<int, PhoneStateValue>> phoneStateValues = PhoneStateValue.PhoneStateValues.ToList();
            if (phoneStateValues[0].Value.entry_show_effect == PhoneStateValue.Command.PTT_Stay_Standard)
            {
                scanLineImage.rectTransform.anchoredPosition =new Vector2(0,-1060f);
                scanLineImage.ChangeShowSprite(1);
                scanLineImage.image.enabled = true;
                scanLineImage.gameObject.SetActive(true);
                // The sync on every tween update uses the fixed id -9999, which keeps the light
                // scan line apart from real card ids.
                scanLineImage.rectTransform.DOAnchorPosY(1040f,2f).SetEase(Ease.Linear).OnUpdate(
                    ()=> {
                        SendImageSynSpecial(scanLineImage.rectTransform, -9999,ImageShowState.DontChange);
                    } ).OnComplete(()=>{
                        scanLineImage.image.enabled = false;
                        scanLineImage.gameObject.SetActive(false);
                    });
            }
        }
        /// <summary>
        /// Same sweep as the light line, but with sprite 0, a 2.2 s duration and sync id -10000; on
        /// completion it only deactivates the object and leaves the image enabled.
        /// </summary>
        public void DODarkLineSyn()
        {
            List<KeyValuePair<int, PhoneStateValue>> phoneStateValues = PhoneStateValue.PhoneStateValues.ToList();
            if (phoneStateValues[0].Value.entry_show_effect == PhoneStateValue.Command.PTT_Stay_Standard)
            {
                scanLineImage.rectTransform.anchoredPosition = new Vector2(0, -1060f);
                scanLineImage.ChangeShowSprite(0);
                scanLineImage.gameObject.SetActive(true);
                scanLineImage.image.enabled = true;
                scanLineImage.rectTransform.DOAnchorPosY(1040f, 2.2f)
                    .SetEase(Ease.Linear).OnUpdate(
                     () => {
                         SendImageSynSpecial(scanLineImage.rectTransform, -10000, ImageShowState.DontChange);
                     }).OnComplete(() => {
                    scanLineImage.gameObject.SetActive(false);
                }
              );
            }
        }

        /// <summary>
        /// 界面P2T同步特效
        /// </summary>
        /// <param name="p2T_SynImage"></param>
        public void P2T_SynImages(P2T_SynImage p2T_SynImage)
        {
            // Only the first fired card whose imageId matches takes the phone's sync; if none
            // matches, the data is ignored.
            foreach (FaPaiAnimation faPaiAnimation in faPaiAnimations)
            {
                if (faPaiAnimation.fired && faPaiAnimation.imageId == p2T_SynImage.imageid)
                {
                    faPaiAnimation.SynByPhone(p2T_SynImage);
                    return;
                }
            }
        }
    }

}
