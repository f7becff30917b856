/*
 * Shows the Windows open-file dialog on a worker thread, limited to PDF and PowerPoint files. A
 * single chosen file is copied into the Profile folder under the working directory and reported
 * through the callback. The static working flag blocks a second dialog while one is open. The
 * callback runs on the worker thread, not on Unity's main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using LordeTra;

namespace LordeTra.Phone
{
	public class OfficeFileUpload
	{
		/// <summary>
		/// Empty until InitAndCheck sets it to &lt;working dir&gt;/Profile. After that the path and
		/// folder are not checked again.
		/// </summary>
		public static string fileSaveDir = string.Empty;
		static Thread _thread;
		static bool working;


		/// <summary>
		/// 文件上传初始化与检测
		/// </summary>
		public static void InitAndCheck()
		{
			if (string.IsNullOrEmpty(fileSaveDir))
			{
				fileSaveDir = Environment.CurrentDirectory + "/Profile";
				if (!Directory.Exists(fileSaveDir))
				{
					Directory.CreateDirectory(fileSaveDir);
				}
			}
		}


		/// <summary>
		/// 打开文件选择界面
		/// </summary>
		public static void Up_SelectFle(System.Action<bool, string,string[]> callback)
		{
			InitAndCheck();


			// While a dialog is open, new requests are ignored and their callback is never called.
			if (!working)
			{
				if (_thread != null)
				{
					_thread.Abort();
				}

				working = true;
				_thread = new Thread(Up_selectfile);
				// The callback travels as the thread argument. If the cast in Up_selectfile fails,
				// only working is reset.
				_thread.Start(callback);
			}
		}
		static ParameterizedThreadStart lj;
		static void Up_selectfile(object o)
		{
			System.Action<bool, string, string[]> callback = o as System.Action<bool, string, string[]>;
			if (callback != null)
			{
				string initDir = Environment.CurrentDirectory;   //文件夹路径写成当前路径，方便文件转换临时保存

				OpenFileName ofn = new OpenFileName();  //新建ofn
				ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
				ofn.filter = "Pdf File(*.pdf)\0*.pdf\0PPT File(*.ppt;*.pptx)\0*.ppt;*.pptx\0";  //能打开格式以 如下格式 其他文件不能打开

				// The buffer is made from 1024 zero characters. Once the dialog writes the path,
				// the text after it reads as empty, which ends the walk below.
				string bufferString = new string(new char[1024]);

				ofn.file = System.Runtime.InteropServices.Marshal.StringToBSTR(bufferString);
				ofn.maxFile = bufferString.Length;
				ofn.fileTitle = new string(new char[64]);
				ofn.maxFileTitle = ofn.fileTitle.Length;
				ofn.initialDir = initDir;  //默认路径
				ofn.title = "Import New File";  //标题框
				ofn.defExt = "ppt";//显示文件的类型
				ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;//OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST|OFN_NOCHANGEDIR

				if (OpenFileDialog.GetOpenFileName(ofn))
				{

					List<string> selectedFiles = new List<string>();
					// Walks the returned null-separated wide strings: each step moves past
					// path.Length UTF-16 chars plus the terminator (2 bytes each) until an empty
					// string ends the list.
					long address = (long)ofn.file;
					string path = System.Runtime.InteropServices.Marshal.PtrToStringAuto(ofn.file);
					while (path.Length > 0)
					{
						selectedFiles.Add(path);
						address += (path.Length * 2 + 2);
						ofn.file = (System.IntPtr)address;
						path = System.Runtime.InteropServices.Marshal.PtrToStringAuto(ofn.file);
					}


					// Only a single selection is copied and reported. Any other count produces no
					// callback at all.
					if (selectedFiles.Count == 1)
					{
						string newPath = InputManager._Instance.usbPath + "/PQOfficeFile";
						string extension = Path.GetExtension(selectedFiles[0]);
						if (extension == ".pptx" || extension == ".ppt")
						{
							working = false;
						}
						string savedPath = fileSaveDir + "/" + Path.GetFileName(selectedFiles[0]);
						// A file with the same name in Profile is overwritten. The callback gets
						// the copy's path and the original selection.
						File.Copy(selectedFiles[0], savedPath, true);
						callback(true, savedPath, selectedFiles.ToArray());
					}




				}
				else
				{
					// A cancelled or failed dialog reports false, an empty path and no files.
					callback(false, string.Empty, new string[0]);
				}
			}
			// working is cleared on every normal exit, so the next request can open a dialog.
			working = false;
		}

	}
}
