/*
 * Loads timeline events from an XML file and lays them out as alternating nodes and event cards
 * along a horizontal line. The XML is either a file whose path is stored in PlayerPrefs, with
 * images read from disk beside it, or the built-in Resources asset. Init must run before
 * InitPrefab: it picks the source, reparses it and resets the layout start to 240. InitPrefab
 * places each event at a distance scaled from its date gap, at least 250 past the event two back
 * and at most a sixth of the screen width past the previous one. GetFinalPos then reports where
 * the last event landed, and a single background callback can be registered and fired.
 */
using Mono.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using UnityEngine;

    public class TimelineMgr : LordeTra.SingletonClass<TimelineMgr>
    {
        private Thread initThread;
        private string rootPath;
        private string xmlPath;

        private GameObject centerdot;
        private GameObject peernode;
        /// <summary>
        /// Raised when an event card opens a detail panel; Init and Reset lower it.
        /// </summary>
        public bool m_isShowDetailPanel;
        public string m_timelineTitle;

        public struct TimelineEvent
        {
            public DateTime time;
            public Sprite m_smallSprite;
            public string m_briefTitle;
            public string m_briefDes;
            public List<Sprite> m_detailSprites;
        };
        public List<TimelineEvent> all_events = new List<TimelineEvent>();

        /// <summary>
        /// Divisor of the screen width; with 6 and a 1920-pixel screen, each gap is capped at 320.
        /// </summary>
        public float MaxEventNum = 6;

        public float TwoEventLength
        {
            get
            {
                return Screen.width * 1.0f / MaxEventNum;
            }
        }

        /// <summary>
        /// Base length of the line is one capped gap per interval, e.g. 320 * 3 = 960 for four
        /// events. A single event gives 0.
        /// </summary>
        public float GetXiXianLength()
        {
            return TwoEventLength * (all_events.Count - 1);
        }

        bool xmlInited = false;
        public void Init()
        {
            // The first node sits ContentDis (240) in, and the content gets the same margin past
            // the last node.
            prePos = ContentDis;
            xmlInited = false;
            string path = PlayerPrefs.GetString("TimelineSelectPath");
            if(!string.IsNullOrEmpty(path))
            {
                //文件夹
                FileInfo xmlFile = new FileInfo(path);
                // Image paths from this XML are resolved against the folder that holds it.
                rootPath = xmlFile.Directory.FullName;
                xmlPath = path;
                InitXmlConfig();
            }
            else
            {
                InitXmlWithOutUsb();
				return;
            }
        }
		
		void InitXmlWithOutUsb()
		{
			// Skipped when a source has already been parsed since the last Init or Reset.
			if(xmlInited)
			{
				return;
			}

				m_isShowDetailPanel = false;
				if(all_events != null)
				{
					all_events.Clear();
				}
				all_events = new List<TimelineEvent>();
				//Parse xml
				string resourceRoot = "Timeline";
				TextAsset textAssets = Resources.Load<TextAsset>("Timeline/timeline");
				SecurityParser security = new SecurityParser();
				security.LoadXml(textAssets.ToString());
				SecurityElement root = security.ToXml();
				// Expected shape: a "title" child with a "text" attribute, and a "TimelineEvents"
				// child whose children are events with time, smallImg, briefTitle and briefDes
				// attributes and child elements carrying "img".
				m_timelineTitle = root.SearchForChildByTag("title").Attribute("text");
				SecurityElement events = root.SearchForChildByTag("TimelineEvents");
				foreach(SecurityElement eventElement in events.Children)
				{
        			TimelineEvent newTimelineEvent = new TimelineEvent();
        
					string time_str = eventElement.Attribute("time");
					//去除时间的空格
					string timeWithoutSpaces = time_str.Replace(" ", string.Empty);
					// The time must be a year and a month joined by '-'; spaces are dropped first,
					// and the day is always the 1st. Three or more parts overrun the two-slot
					// array, and a single part leaves month 0, which DateTime rejects.
					string[] nums = timeWithoutSpaces.Split(new char[]{'-'});

					int[] nums_int = new int[2];
					for(int i = 0 ; i < nums.Length; i++)
					{
						nums_int[i] = int.Parse(nums[i]);
					}
        
					newTimelineEvent.time = new DateTime(nums_int[0],nums_int[1],1);
					newTimelineEvent.m_smallSprite = Resources.Load<Sprite>(resourceRoot + eventElement.Attribute("smallImg"));
					newTimelineEvent.m_briefTitle = eventElement.Attribute("briefTitle");
        
					newTimelineEvent.m_detailSprites = new List<Sprite>();
        
					// SecurityElement.Children is null for an element without children, so each
					// event needs at least one child element; children with no "img" value are
					// skipped.
					foreach (SecurityElement imageElement in eventElement.Children)
					{
						var value = imageElement.Attribute("img");
						if(!string.IsNullOrEmpty(value))
						{
							newTimelineEvent.m_detailSprites.Add(Resources.Load<Sprite>(resourceRoot + value));
						}
					}
					newTimelineEvent.m_briefDes = eventElement.Attribute("briefDes");
        
					all_events.Add(newTimelineEvent);
				}
				xmlInited = true;		
		}

        public GameObject centerDot
        {
            get {
                if(centerdot == null)
                {
                    centerdot = Resources.Load<GameObject>("Prefabs/CenterNodePrefab");
                }
                return centerdot;
            }
        }

        public GameObject peerNode
        {
            get {
                if(peernode == null)
                {
                    peernode = Resources.Load<GameObject>("Prefabs/PeerNode");
                }
                return peernode;
            }
        }

        public void InitPrefab(RectTransform parent)
        {
            InitEventPrefab(parent);
        }
        public float ContentDis
        {
            get{
                return 240;
            }
        }
        public float eventPrefabDistance
        {
            get{
                return 250;
            }
        }

        void InitXmlConfig()
        {
            if(xmlInited)
            {
                return ;
            }

			m_isShowDetailPanel = false;
			if(all_events != null)
			{
				all_events.Clear();
			}
			all_events = new List<TimelineEvent>();

			//Parse xml
			SecurityParser security = new SecurityParser();
			// A stored path whose file is gone falls back to the built-in XML.
			if(!File.Exists(xmlPath))
			{
                InitXmlWithOutUsb();
				return ;
			}
			StreamReader reader = new StreamReader(xmlPath);
			security.LoadXml(reader);
			reader.Dispose();
			reader.Close();
			SecurityElement root = security.ToXml();
            m_timelineTitle = root.SearchForChildByTag("title").Attribute("text");
			SecurityElement events = root.SearchForChildByTag("TimelineEvents");
			foreach(SecurityElement eventElement in events.Children)
			{
            	TimelineEvent newTimelineEvent = new TimelineEvent();

				string time_str = eventElement.Attribute("time");
				//去除时间的空格
				string timeWithoutSpaces = time_str.Replace(" ", string.Empty);
				string[] nums = timeWithoutSpaces.Split(new char[]{'-'});
				int[] nums_int = new int[2];
				for(int i = 0 ; i < nums.Length; i++)
				{
					nums_int[i] = int.Parse(nums[i]);
				}
            
				newTimelineEvent.time = new DateTime(nums_int[0],nums_int[1],1);
				newTimelineEvent.m_smallSprite = CreateOneSpriteFromPath(eventElement.Attribute("smallImg"));
				newTimelineEvent.m_briefTitle = eventElement.Attribute("briefTitle");
            
				newTimelineEvent.m_detailSprites = new List<Sprite>();
            
				foreach (SecurityElement imageElement in eventElement.Children)
				{
					var path = imageElement.Attribute("img");
					if(!string.IsNullOrEmpty(path))
					{
						newTimelineEvent.m_detailSprites.Add(CreateOneSpriteFromPath(path));
					}
				}
				newTimelineEvent.m_briefDes = eventElement.Attribute("briefDes");
            
				all_events.Add(newTimelineEvent);
            }
			xmlInited = true;
        }

        public Sprite CreateOneSpriteFromPath(string path)
        {
            // The attribute is appended to the folder path with no separator added, so it must
            // carry any separator it needs; a missing file yields a null sprite.
            path = rootPath + path;
            if(File.Exists(path))   
            {
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                fs.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, (int)fs.Length);
                fs.Dispose();
                fs.Close();

                // The 1x1 texture is a placeholder; LoadImage replaces its size and pixels with
                // the decoded PNG or JPG. The sprite covers the whole texture, with its pivot at
                // the bottom-left.
                Texture2D t2d = new Texture2D(1,1);
                t2d.LoadImage(bytes);

                return Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.zero);
            }
            return null;
        }

        /// <summary>
        /// Unlike CreateOneSpriteFromPath, the path is used as given, not joined to rootPath;
        /// returns null when the file does not exist.
        /// </summary>
        public byte[] CreateOneBufferFromPath(string path)
        {
            if(File.Exists(path))   
            {
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                fs.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, (int)fs.Length);
                fs.Dispose();
                fs.Close();
                return bytes;
            }
            return null;

        }
        /// <summary>
        /// Makes the next Init reparse and resets the layout start. It also drops the callback so a
        /// new Timelime can register. all_events stays null until a loader assigns a new list.
        /// </summary>
        public void Reset()
        {
            xmlInited = false;
			if(all_events != null)
			{
				all_events.Clear();
			}
			all_events = null;
			prePos = ContentDis;
			m_isShowDetailPanel = false;
			if(ChangeBackground != null)
			{
	            ChangeBackground = null;
			}
        }

        public TimelineEvent GetEventInfoByIndex(int index)
        {
            return all_events[index];
        }

        public bool isXmlInited()
        {
            return xmlInited;
        }
        /// <summary>
        /// x where the previous event was placed. InitEventPrefab advances it, and only Init and
        /// Reset set it back to 240, so laying out twice needs one of them in between.
        /// </summary>
        float prePos;
        public GameObject EventPrefab;
        float prePrePos = 0;
        void InitEventPrefab(RectTransform parent)
        {
            float totalXiXianLength = GetXiXianLength();

            //总共的天数
            int totalDay = 3650;
            //每天需要的高度
            float lengthPerday = totalXiXianLength / totalDay;

            for (int i = 0; i < all_events.Count; i++)
            {
                float dis = 0;
                if (i != 0)
                {
                    // Duration makes the gap absolute, so events are placed in list order even if
                    // their dates go backwards.
                    dis = (float)new TimeSpan(all_events[i].time.Ticks).Subtract(new TimeSpan(all_events[i - 1].time.Ticks)).Duration().TotalDays * lengthPerday;
                    if(i >= 2)
                    {
                        // Distance from event i-2 to the candidate position. If it is under 250,
                        // dis is raised so event i lands exactly 250 past event i-2: with event 0
                        // at 240 and event 1 at 248, a gap of 8 becomes 242 and event 2 sits at
                        // 490.
                        float distanceFromTwoBack = dis + prePos - prePrePos;
                        if(distanceFromTwoBack < eventPrefabDistance)
                        {
                            dis = eventPrefabDistance - (distanceFromTwoBack - dis);
                        }
                    }
                    if(i > 0)
                    {
                        // Recorded before prePos moves, so at step i+1 it holds the position of
                        // the event two back.
                        prePrePos = prePos;
                    }
                }
                if (dis > TwoEventLength)
                {
                    dis = TwoEventLength;
                }

                // Even indexes get -1 and odd ones +1; multiplying the prefab's default y by this
                // puts the connector line and card on alternating sides of the line.
                int side = 1;//1 up, -1 down
                if (i % 2 == 0)
                {
                    side = -1;
                }
                if (i == 0 || i == all_events.Count - 1)
                {
                    GameObject obj = GameObject.Instantiate<GameObject>(peerNode, parent);
                    RectTransform peer = obj.GetComponent<RectTransform>();
                    peer.anchoredPosition = new Vector2(prePos + dis, 0);

                    RectTransform peerlinetrans = peer.Find("LineImage") as RectTransform;
                    peerlinetrans.anchoredPosition = new Vector2(0, side * peerlinetrans.anchoredPosition.y);
                }
                else
                {
                    GameObject obj = GameObject.Instantiate<GameObject>(this.centerDot, parent);
                    RectTransform centerDot = obj.GetComponent<RectTransform>();
                    centerDot.anchoredPosition = new Vector2(prePos + dis, 0);

                    RectTransform centerLineTran = centerDot.Find("LineImage") as RectTransform;
                    centerLineTran.anchoredPosition = new Vector2(0, side * centerLineTran.anchoredPosition.y);
     
                }

                if(EventPrefab == null)
                {
                    EventPrefab = Resources.Load<GameObject>("Prefabs/EventPrefab");
                }
                GameObject eventObj = GameObject.Instantiate<GameObject>(EventPrefab, parent);
                RectTransform eventRect = eventObj.GetComponent<RectTransform>();
                eventRect.anchoredPosition = new Vector2(prePos + dis, side * eventRect.anchoredPosition.y);
                prePos = prePos + dis;
                TimelineEventObj eventObjScript = eventObj.GetComponent<TimelineEventObj>();
                eventObjScript.indexInEvents = i;
                eventObjScript.LoadRightPeer();
            }
        }
        public float GetFinalPos()
        {
            return prePos;
        }

        System.Action ChangeBackground;
        /// <summary>
        /// Only the first callback is kept; later ones are ignored until Reset clears it.
        /// </summary>
        public void RegisterCallback(System.Action callback)
        {
            if(ChangeBackground == null)
            {
                ChangeBackground = callback;
            }
        }

        /// <summary>
        /// Called from a tag's change-background button; does nothing when no callback is
        /// registered.
        /// </summary>
        public void HandleChangeBackground()
        {
            if(ChangeBackground != null)
            {
                ChangeBackground();
            }
        }
    }
