/*
 * Displays a QR image on this object's RawImage in one of two ways. GenerateQRBySerialNum stores a
 * new serial and raises genEvent; the next Update starts a coroutine that encodes a fixed page
 * address plus that serial at 256×256 with ZXing. It paints the modules black or white, overlays
 * the center icon and assigns the texture, waiting for the end of a frame between stages.
 * StartGenReleaseCode uses the stored table id instead: it shows a cached image file named after
 * that id, or first fetches an access token and a code image from a remote service and saves the
 * image to that file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using UnityEngine.UI;
using LitJson;
using LordeTra.Phone;

public class QRCode : MonoBehaviour
{
    RawImage rawImage;


    const string wxCodePageUrl = "https://open.weixin.qq.com/sns/getexpappinfo?appid=YOUR_WX_APPID&path=pages/index/index.html?";

    public void GenerateQRBySerialNum(string serialNum)
    {
        // Sending the serial that is already stored does not trigger a new image.
        if (string.IsNullOrEmpty(m_serialNum) || m_serialNum != serialNum)
        {
            m_serialNum = serialNum;
            genEvent = true;
        }
    }
    

    string m_serialNum;


    /// <summary>
    /// 生成二维码
    /// </summary>
    /// <param name="content">要生成二维码的字符串</param>
    /// <param name="width">生成二维码的宽度</param>
    /// <param name="height">生成二维码的高度</param>
    /// <param name="centerIcon">二维码中心的图标</param>
    /// <returns></returns>
    IEnumerator GenerateQRImage(string content, int width, int height, Texture2D centerIcon)
    {
        Debug.Log(string.Format("生成{0}X{1}的二维码", width, height));

        MultiFormatWriter writer = new MultiFormatWriter();

        Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
        hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
        hints.Add(EncodeHintType.MARGIN, 1);//设置二维码边框的大小 取值范围 1 - 10
        // Level H lets the code still scan after up to about 30% of it is damaged, which leaves
        // room for the center icon.
        hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
        //用字符串生成二维码图片
        BitMatrix bitMatrix = writer.encode(content, BarcodeFormat.QR_CODE, width, height, hints);
        yield return new WaitForEndOfFrame();
        int w = bitMatrix.Width;
        int h = bitMatrix.Height;
        // The texture takes the matrix's size, not the requested width and height.
        Texture2D texture = new Texture2D(w, h);
        //循环将二维码图片的ARGB 值 填入对应位置的像素块中
        for (int i = 0; i < h; i++)
        {
            for (int j = 0; j < w; j++)
            {
                if (bitMatrix[i, j])
                {
                    //转为黑色
                    texture.SetPixel(j, i, Color.black);
                }
                else
                {
                    //转为白色
                    texture.SetPixel(j, i, Color.white);
                }
            }
        }
        yield return new WaitForEndOfFrame();
        //设置自定义图标



        int halfWidth = texture.width / 2;
        int halfHeight = texture.height / 2;

        int halfWidthOfIcon = centerIcon.width / 2;
        int halfHeightOfIcon = centerIcon.height / 2;

        int centerOffsetX = 0;
        int centerOffsetY = 0;

        for (int i = 0; i < h; i++)
        {
            for (int j = 0; j < w; j++)
            {
                //圆心偏移
                centerOffsetX = i - halfWidth;
                centerOffsetY = j - halfHeight;

                if (Mathf.Abs(centerOffsetX) <= halfWidthOfIcon && Mathf.Abs(centerOffsetY) <= halfHeightOfIcon)
                {
                    texture.SetPixel(i, j, centerIcon.GetPixel(centerOffsetX + halfWidthOfIcon, centerOffsetY + halfHeightOfIcon));
                }
            }
        }

        //将像素信息应用到画布上
        texture.Apply();

        yield return new WaitForEndOfFrame();
        rawImage.texture = texture;
        rawImage.enabled = true;
    }



    //外置码---------------------
    public Texture2D icon;
    bool genEvent;

    void Update()
    {
        if (genEvent)
        {
            genEvent = false;
            // The RawImage is looked up only when it is needed, both here and in showImageByPath.
            rawImage = GetComponent<RawImage>();
            // genEvent is cleared first, so each request starts only one coroutine.
            StartCoroutine(GenerateQRImage(wxCodePageUrl + m_serialNum, 256, 256, icon));
        }
    }
    string codePath;

    /// <summary>
    /// 开启外置码生成
    /// </summary>
    public void StartGenReleaseCode()
    {
        string tableid = PlayerPrefs.GetString("pq_table_id");
        if(string.IsNullOrEmpty(tableid) == false)
        {
            //本地保存  不用每次都获取
            codePath = Environment.CurrentDirectory + "/" + tableid + ".jpg";
            if (System.IO.File.Exists(codePath))
            {
                // Hosted on HttpManager.me, so the coroutine runs even while this object is
                // inactive, and showImageByPath can then activate it.
                HttpManager.me.StartCoroutine(showImageByPath());
            }
            else
            {
                HttpManager.me.StartCoroutine(StartGetToken(tableid));
            }
        }
        
    }

    IEnumerator showImageByPath()
    {
        WWW www = new WWW("file:///" + codePath);
        yield return www;

        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            rawImage = GetComponent<RawImage>();
            //加载图片
            rawImage.texture = www.texture;
            // The object is activated only after an image has loaded.
            if (gameObject.activeSelf == false)
                gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("二维码显示失败： " + www.error);
        }
    }

    IEnumerator StartGetToken(string tableId)
    {
        WWW www = new WWW("https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid=YOUR_WX_APPID&secret=YOUR_WX_APPSECRET");

        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            Debug.Log("小程序token获取成功");
            JsonData json = JsonMapper.ToObject<JsonData>(www.text);
            // A response that contains errcode is a failure; nothing is requested or shown.
            if(json.ContainsKey("errcode") == false)
            {
                JsonData requestBody = new JsonData();
            
                requestBody["scene"] = "tableSerialNumber=" + tableId;
                // Passing a body makes WWW send a POST whose JSON scene string carries the table
                // id.
                WWW codeWWW = new WWW("https://api.weixin.qq.com/wxa/getwxacodeunlimit?access_token=" + (string)json["access_token"], System.Text.Encoding.UTF8.GetBytes(requestBody.ToJson()));
                yield return codeWWW;
                if (codeWWW.isDone && string.IsNullOrEmpty(codeWWW.error))
                {
                    Debug.Log("数据长度: " + codeWWW.bytes.Length);
                    if(codeWWW.bytes != null && codeWWW.bytes.Length > 0)
                    {
                        // The bytes are saved before they are shown, so later calls find the file
                        // and skip both requests.
                        System.IO.File.WriteAllBytes(codePath, codeWWW.bytes);
                        HttpManager.me.StartCoroutine(showImageByPath());
                    }
                }
            }
        }
    }
}
