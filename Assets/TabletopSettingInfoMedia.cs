/*
 * Plays a video in an AVPro MediaPlayer on the same object and, once a start method has run,
 * copies the player's current frame into the RawImage every frame. Each start gives the RawImage
 * its own material, built from the shader of a bundled video material, and OnDestroy destroys that
 * material. getRawData grabs a single frame as PNG bytes.
 */
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using LordeTra;

public class TabletopSettingInfoMedia : MonoBehaviour
{
    RawImage rawImage;
    bool startUpdate;

    MediaPlayer mediaPlayer;

    public byte[] getRawData(out Texture2D tex)
    {
        // The new texture matches the RawImage's current texture size and is handed back to the
        // caller; rawImage must already have been set by a start method.
        tex = new Texture2D(rawImage.texture.width, rawImage.texture.height, TextureFormat.RGB24, false);
        return mediaPlayer.ExtractFrame(tex, -1f, true, 1000, 100).EncodeToPNG();
    }

    private void Update()
    {
        ApplyTexture();
    }

    private void ApplyTexture()
    {
        if(startUpdate && mediaPlayer)
        {
            if(rawImage == null)
            {
                rawImage = GetComponent<RawImage>();
            }
            // Read every frame rather than once, so the tile follows whatever texture the player
            // currently produces.
            rawImage.texture = mediaPlayer.TextureProducer.GetTexture(0);
        }
    }

    public void SetStart(string videoName)
    {
        mediaPlayer = GetComponent<MediaPlayer>();
        mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, videoName, true);

        if (rawImage == null)
        {
            rawImage = GetComponent<RawImage>();
        }

        var mat = AssetBundleMgr._Instance.LoadAssetFromBundle<Material>("lordetra.common", "PQNormalCupVideoMat");

        // A fresh material per tile, so the destroy in OnDestroy frees only this tile's copy and
        // not the bundle asset.
        rawImage.material = new Material(mat.shader);

        startUpdate = true;
    }

    public void SetAbsolutePathStart(string path)
    {
        mediaPlayer = GetComponent<MediaPlayer>();
        mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, path, true);

        if (rawImage == null)
        {
            rawImage = GetComponent<RawImage>();
        }

        var mat = AssetBundleMgr._Instance.LoadAssetFromBundle<Material>("lordetra.common", "PQNormalCupVideoMat");
        rawImage.material = new Material(mat.shader);

        startUpdate = true;
    }

    private void OnDestroy()
    {
        if(rawImage)
        {
            Destroy(rawImage.material);
            rawImage.material = null;
        }
    }
}
