/*
 * Keeps a TCP link to a server, receives framed JSON messages on background threads and hands them
 * to the main thread. InitNetwork builds a fresh client and buffers, then Connect starts a thread
 * that begins an asynchronous connect; EndConnect then loops reading a 6-byte header and a body of
 * the length it names, and queues the parsed JSON per header id in commands. Update, called each
 * frame, reconnects while offline and sends the table id once per connection. ParseCommandsByBoot
 * drains the queues under the same lock and dispatches each message by its top-level key. Outgoing
 * JSON carries a trailing terminator string instead of a header.
 */
using LitJson;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using UnityEngine;

using Debug = UnityEngine.Debug;

namespace LordeTra.Phone
{
	public class PQMLSocket
	{
		/// <summary>
		/// Replaced on every InitNetwork call, so every member below reads whichever client is
		/// current.
		/// </summary>
		TcpClient	tcpClient;


		public bool isLocalServer = false;

		/// <summary>
		/// Set just before BeginConnect and cleared as soon as EndConnect runs, so Update does not
		/// start a second attempt while one is pending.
		/// </summary>
		bool isConnecting;

		StringBuilder receivedBuffer;
	
		float time;

		/// <summary>
		/// Cleared on each connect attempt, so the table id is sent again after every reconnect.
		/// </summary>
		bool sendFlag;

		int maxCacheLength = 1024;
		byte[] receivedCacheBuffer;
		int curCacheIndex;
		int parseCommandStart;
		int lastCacheSize;
		int lastCacheLength;

		/// <summary>
		/// Seconds, compared against the dt that Update accumulates while offline.
		/// </summary>
		float reconnectInterval = 4f;

		private string m_ip;
		private int m_port;

		
		public bool isInited
		{
			get
			{
				return tcpClient != null && tcpClient.Client != null;
			}
		}

		bool m_IsOnline
		{
			get
			{
				if (isInited == false)
					return false;
				// `&&` binds tighter than `||`: the link counts as offline when a 1 ms poll
				// reports readable with zero bytes available (the peer closed), or when Connected
				// is false.
				return !(tcpClient.Client.Poll(1000, SelectMode.SelectRead) && tcpClient.Client.Available == 0 || tcpClient.Client.Connected == false);
				
			}
		}
		/// <summary>
		/// 是否连接在线
		/// </summary>
		public bool isOnline
		{
			get
			{
				return m_IsOnline;
			}
		}

		/// <summary>
		/// 初始化网络设置
		/// </summary>
		public void InitNetwork( string ip = "" , int port = 0 , Action initcallback = null )
		{
			//关闭已存在的链接
			if(tcpClient != null && tcpClient.Client != null)
			{
				tcpClient.Close();
			}

			tcpClient = new TcpClient();
			// An IPv4 stream socket, so m_ip must be an IPv4 literal; Connect_T parses it with
			// IPAddress.Parse and does not resolve host names.
			Socket socket = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
			tcpClient.Client = socket;

			// 服务器ip
			if (isLocalServer == true)
			{
				// A local server ignores the ip argument and always uses loopback.
				m_ip = "127.0.0.1";
			}
			else
			{
				m_ip = ip;
			}

			m_port = port;
	
			// Restarting the timer makes the next reconnect wait a full interval.
			time = 0f;

			// 缓冲容器
			receivedCacheBuffer = new byte[maxCacheLength];
			curCacheIndex = 0;
			
			receivedBuffer = new StringBuilder();
			// A new dictionary drops any messages still queued from the previous connection.
			commands = new Dictionary<int, Queue<JsonData>>();

			headerBuffer = new byte[headerSize];
			if (initcallback != null)
				initcallback();
			// Called last, so the header buffer, text buffer and queues exist before the receive
			// loop uses them.
			Connect();
		}

		#region 长度为6的封包正侧
		/// <summary>
		/// Header layout as read by EndConnect: bytes 0–1 hold the id and bytes 4–5 the body
		/// length, both read with BitConverter in machine byte order; bytes 2–3 are not read.
		/// </summary>
		const int headerSize = 6;
		byte[] headerBuffer;
		int totalLength;
		#endregion

		Thread connect_t;

		/// <summary>
		/// Written by the receive thread and drained by the main thread, so every access locks this
		/// dictionary.
		/// </summary>
		Dictionary<int, Queue<JsonData>> commands;//key ---- phoneid


		#region connect
		void Connect()
		{
			if (connect_t != null && connect_t.ThreadState != ThreadState.Aborted)
			{
				connect_t.Abort();
				connect_t = null;
			}

			connect_t = new Thread(Connect_T);
			connect_t.Start();
		}

		private void ReConnect()
		{
			try
			{
				// Rebuilds the client and buffers using the stored address; the optional init
				// callback is not passed again.
				InitNetwork(m_ip, m_port);
			}
			catch(Exception ex)
			{
				Debug.Log("连接异常： " + ex.Message);
			}
		}


		void Connect_T()
		{
			try
			{
				// An empty or non-numeric address throws here before isConnecting is set, so the
				// error is logged and Update tries again after the next interval.
				IPAddress ip = IPAddress.Parse(m_ip);
				IPEndPoint iPEndPoint = new IPEndPoint(ip, m_port);
				sendFlag = false;
				isConnecting = true;
				// The socket is passed as the async state so EndConnect completes the connect on
				// that same socket.
				tcpClient.Client.BeginConnect(iPEndPoint, new AsyncCallback(EndConnect), tcpClient.Client);
			}
			catch (Exception ex)
			{
			
				Debug.LogError(string.Format("接收异常：:{0}\n{1}", string.Empty, ex.Message));
				Debug.LogError(string.Format("接收异常：:{0}\n{1}", string.Empty, ex.StackTrace));
			}
		}


		void EndConnect(IAsyncResult ar)
		{
			try
			{
				isConnecting = false;
				if (ar == null)
				{
					return;
				}
				Socket socket = ar.AsyncState as Socket;
				if (socket == null)
				{
					return;
				}
				// Throws when the connect is refused; the outer catch logs it and the loop below
				// never starts.
				socket.EndConnect(ar);

				// Runs on the async callback's thread and blocks in Receive until each header and
				// body are complete.
				while (m_IsOnline)
				{
					Array.Clear(headerBuffer, 0, headerSize);
					receivedBuffer.Remove(0, receivedBuffer.Length);
					//首先接收序列号和body的字节数
					int left_header = headerSize;
					while (ParseHeader(headerSize, ref left_header) != 0) ;

					// 获取头部 和身体长度
					ushort headId = BitConverter.ToUInt16(headerBuffer, 0);
					// The length is a ushort, so a body holds at most 65535 bytes.
					ushort bodyLen = BitConverter.ToUInt16(headerBuffer, 4);

					//然后根据身体的长度接收相应的数据
					int left = bodyLen;
					while (bodyLen > 0 && ParseBody(bodyLen, ref left) != 0) ;

					if (receivedBuffer.Length > 0)
					{
						// A message that does not parse is dropped; the link goes on reading.
						try
						{
							ParseJsonCommand(headId, receivedBuffer.ToString());
						}
						catch (JsonException ex)
						{
							Debug.LogError(string.Format("接收异常：:{0}\n{1}", receivedBuffer, ex.Message));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A refused or lost connection ends this receive loop; Update then finds the link
				// offline and reconnects.
				Debug.LogError(string.Format("接收异常：:{0}\n{1}", string.Empty, ex.Message));
			}
		}


		/// <summary>
		/// 解析
		/// </summary>
		/// <param name="total"></param>
		/// <param name="left"></param>
		/// <returns></returns>
		private int ParseHeader(int total, ref int left)
		{
			// Writes at offset total − left so partial reads fill the header in order; for
			// example, a 4-byte read leaves left at 2 and the next read starts at index 4.
			int count = tcpClient.Client.Receive(headerBuffer, total - left, left, SocketFlags.None);
			// Zero bytes means the peer closed the connection; nothing more will arrive.
			if (count == 0)
				throw new SocketException((int)SocketError.ConnectionReset);

			left -= count;

			return left;
		}

		private int ParseBody(int total,ref int left)
		{
			//保存此次的分段数
			byte[] tempBuffers = new byte[left];

			int count = tcpClient.Client.Receive(tempBuffers, 0, left, SocketFlags.None);
			if (count == 0)
				throw new SocketException((int)SocketError.ConnectionReset);
			string str = Encoding.UTF8.GetString(tempBuffers, 0, count);
			receivedBuffer.Append(str);
			left -= count;

			return left;
		}

		private void ParseJsonCommand(int headId, string str)
		{

			// Outside the main ocean scene, messages are discarded before they are parsed.
			if (FrameStateMgr._Instance.IsMainOceanScene == false)
				return;

			JsonData data = JsonMapper.ToObject<JsonData>(str);

			lock (commands)
			{
				if (commands.ContainsKey(headId) == false)
				{
					commands.Add(headId, new Queue<JsonData>());

				}

				commands[headId].Enqueue(data);
			}
		}
		#endregion


		#region send

		/// <summary>
		/// 点对点发消息
		/// </summary>
		/// <param name="jsonData"></param>
		/// <param name="sendToId"></param>
		public void SendToClientByNet(JsonData jsonData, int sendToId)
		{
			// Point-to-point envelope shape: {"table":{"sendToId":id,"message":payload}}.
			JsonData head = new JsonData();
			head["sendToId"] = sendToId;
			head["message"] = jsonData;

			JsonData root = new JsonData();
			root["table"] = head;

			Send(root);

		}

		/// <summary>
		/// 同步图片
		/// </summary>
		/// <param name="jsonData"></param>
		public void SynSendToClientByNet(JsonData jsonData)
		{

			// One message is sent per registered phone, each addressed to that phone's phoneId and
			// all wrapping the same jsonData.
			foreach (KeyValuePair<int,PhoneStateValue> data in PhoneStateValue.PhoneStateValues)
			{
				JsonData message = new JsonData();
				message["imagesyn"] = jsonData;

				JsonData head = new JsonData();
				head["sendToId"] = data.Value.phoneId;
				head["message"] = message;

				JsonData root = new JsonData();
				root["table"] = head;

				Send(root);
			}
		}

		/// <summary>
		/// 发送图片同步状态到某个手机号
		/// </summary>
		/// <param name="jsonData"></param>
		/// <param name="phoneId"></param>
		public void SynSendToClientByNet(JsonData jsonData , int phoneId)
		{
			JsonData message = new JsonData();
			message["imagesyn"] = jsonData;

			JsonData head = new JsonData();
			head["sendToId"] = phoneId;
			head["message"] = message;

			JsonData root = new JsonData();
			root["table"] = head;

			Send(root);
		}

		/// <summary>
		/// 广播视频状态
		/// </summary>
		/// <param name="jsonData"></param>
		public void BroadcastVideoState(JsonData jsonData)
		{
			JsonData root = new JsonData();
			// The broadcast envelope has no recipient field and only the key used here.
			root["table_brocast"] = jsonData;

			Send(root);
		}


		public void Send(JsonData jsonData)
		{
			// While offline the message is dropped, not queued.
			if(m_IsOnline == false)
			{
				return;
			}

			SendStr(jsonData.ToJson());
		}

		void SendStr(string str)
		{
			str += "pqend";

			byte[] data = Encoding.UTF8.GetBytes(str);
			// Checked again because the link can drop between Send's check and this point.
			if (m_IsOnline)
			{
				tcpClient.Client.Send(data);

			}
		}
		#endregion

		/// <summary>
		/// Call once per frame from the main thread. While offline, a reconnect is tried every 4
		/// seconds (reconnectInterval) when no attempt is pending. On the first frame online, the table
		/// ID is sent once.
		/// </summary>
		public void Update(float dt)
		{
			if(m_IsOnline == false)
			{
				time += dt;
				//间隔time执行
				if(time > reconnectInterval)
				{
					// The timer resets even when an attempt is still pending, so the next check
					// waits another full interval.
					time = 0;
					//不在连接中
					if(isConnecting == false)
					{
						Debug.Log("尝试连接服务器 :     " + m_ip);
						ReConnect();
					}
				}
			}
			else
			{
				//刚上线
				if(sendFlag == false)
				{
					Debug.Log("连接服务器成功，发送桌子序列号： " + NetManager.me.tableId +"  ip:  " + m_ip);
					sendFlag = true;
					//发送序列号过去
					SendTableFlag();

					//外置码序列号
					if (isLocalServer == false && Boot.me != null)
						Boot.me.QrCode.StartGenReleaseCode();
				}
			}
		}


		/// <summary>
		/// 必须在主线程中解析指令
		/// </summary>
		public void ParseCommandsByBoot()
		{
			ParseCommandsInMain();
		}


		/// <summary>
		/// The whole dispatch runs inside the lock, so the receive thread waits to enqueue until
		/// the lock is released. Registered phones are handled by key; an unregistered sender can
		/// register through FaPai_Android_Info; fapai_end and reset are handled whenever no earlier
		/// branch reached continue.
		/// </summary>
		private void ParseCommandsInMain()
		{
			lock (commands)
			{
				foreach (KeyValuePair<int, Queue<JsonData>> senderCommands in commands)
				{
					while (senderCommands.Value.Count > 0)
					{
						JsonData data = senderCommands.Value.Dequeue();
						PhoneStateValue phoneStatus;
						if (PhoneStateValue.HasPhoneId(senderCommands.Key, out phoneStatus))
						{
							if (data.ContainsKey("fapai_horizontalMove"))
							{
								// These numbers arrive as JSON strings and are converted to float
								// before mapping; float.Parse uses the current culture.
								data["fapai_horizontalMove"]["horizontalMove"] = float.Parse((string)data["fapai_horizontalMove"]["horizontalMove"]);
								data["fapai_horizontalMove"]["offset"] = float.Parse((string)data["fapai_horizontalMove"]["offset"]);
								FaPai_Internal_L move = JsonMapper.ToObject<FaPai_Internal_L>(data["fapai_horizontalMove"].ToJson());
								move.phonestate = phoneStatus;
								FaPaiMgr.me.SetData(move);
								FaPaiMgr.me.Update(Time.deltaTime);
								continue;
							}
							//同步图片数据指令
							else if (data.ContainsKey("P2T_SynImage"))
							{
								P2T_SynImage syndata = JsonMapper.ToObject<P2T_SynImage>(data["P2T_SynImage"].ToJson());
								FaPaiMgr.me.P2T_SynImages(syndata);
								FaPaiMgr.me.Update(Time.deltaTime);
								continue;
							}
							else if (data.ContainsKey("fapai"))
							{
								//fapai信号
								data["fapai"]["offset"] = float.Parse((string)data["fapai"]["offset"]);
								data["fapai"]["x_dir"] = float.Parse((string)data["fapai"]["x_dir"]);
								data["fapai"]["y_dir"] = float.Parse((string)data["fapai"]["y_dir"]);
								FaPaiData faPaiData = JsonMapper.ToObject<FaPaiData>(data["fapai"].ToJson());
								faPaiData.phonestate = phoneStatus;
								FaPaiMgr.me.SetData(faPaiData);
								FaPaiMgr.me.Update(Time.deltaTime);
								continue;
							}
						}
						//手机第一次登陆 初始化信息
						else if(data.ContainsKey("FaPai_Android_Info"))
						{
							//旧版android手机。功能只有登陆第一次
							FaPai_Android_Info androidInfo = JsonMapper.ToObject<FaPai_Android_Info>(data["FaPai_Android_Info"].ToJson());
							int touchid = androidInfo.touchid;
							if (PhoneStateValue.PhoneStateValues.ContainsKey(touchid) == false)
								return;
							phoneStatus = PhoneStateValue.PhoneStateValues[touchid];
							// A phone registers only while its state shows TTP_Phone_Up; the
							// sender's header id becomes its phoneId.
							if (PhoneStateValue.PhoneStateValues.ContainsKey(androidInfo.touchid) &&
							PhoneStateValue.PhoneStateValues[androidInfo.touchid].showEffect == PhoneStateValue.Command.TTP_Phone_Up)
							{
								Debug.LogError("touchid " + androidInfo.touchid + "    修改了videostate    phoneid" + senderCommands.Key);
								phoneStatus.phoneId = senderCommands.Key;
                                phoneStatus.image_width_inch = float.Parse(androidInfo.image_width_inch);
                                phoneStatus.image_height_inch = float.Parse(androidInfo.image_height_inch);
                                phoneStatus.screen_width_inch = float.Parse(androidInfo.screen_width_inch);
                                phoneStatus.screen_height_inch = float.Parse(androidInfo.screen_height_inch);
								phoneStatus.IMEI = androidInfo.imei;
								phoneStatus.loadPicState = PhoneStateValue.LoadPictureState.Start;
								phoneStatus.showEffect = (PhoneStateValue.Command)androidInfo.videostatus;
								//进行网络获取照片
								HttpManager.me.GetPicList(senderCommands.Key, NetManager.me.tableId.ToString(), phoneStatus.IMEI, phoneStatus.GetPicList);//此处必须获取
								continue;
							}
						}


						//手机滑动指令最后一条
						if (data.ContainsKey("fapai_end"))
						{
							FaPaiMgr.me.pai_touch_move_end = senderCommands.Key;
							FaPaiMgr.me.Update(Time.deltaTime);
						}
						//复原手机
						else if (data.ContainsKey("reset"))
						{
							// Builds "sender|value"; for example, header id 7 with reset "1" gives
							// "7|1".
							FaPaiMgr.me.reset_image_event = senderCommands.Key + "|" + (string)data["reset"];
							FaPaiMgr.me.Update(Time.deltaTime);
						}
						
					}
				}
			}
		}

		/// <summary>
		/// 发送桌子标号
		/// </summary>
		public void SendTableFlag()
		{
			JsonData data = new JsonData();
			data["tableid"] = NetManager.me.tableId;
			// The table name is added only when a non-empty value is stored.
			string tableName = PlayerPrefs.GetString("pq_table_name");
			if (string.IsNullOrEmpty(tableName) == false)
			{
				data["tablename"] = tableName;
			}
			Send(data);
		}


		/// <summary>
		/// 关闭连接
		/// </summary>
		public void Close()
		{
			if(isInited)
			{
				tcpClient.Close();
			}
		}
	}
}
