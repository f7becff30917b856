/*
 * Shows a video from an AVPro MediaPlayer in a RawImage. SetMedia opens a file relative to
 * StreamingAssets and starts copying the player's current texture every frame. Disabling the
 * component stops the copying, clears the image and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using LordeTra;

public class SeaBottomMedia : MonoBehaviour
{
    public RawImage rawImage;
    private bool startUpdate = false;
    public MediaPlayer mediaPlayer;

    private void Update()
    {
        ApplyTexture();
    }

    private void ApplyTexture()
    {
        if (startUpdate && mediaPlayer)
        {
            if (!rawImage.enabled)
                rawImage.enabled = true;

            rawImage.texture = mediaPlayer.TextureProducer.GetTexture();
        }
    }

    public void SetMedia(string videoName)
    {
        mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, videoName);
        Material mat = AssetBundleMgr._Instance.LoadAssetFromBundle<Material>("lordetra.common", "PQNormalCupVideoMat");
        // Builds a new material from the bundle material's shader, so each instance gets its own
        // material.
        rawImage.material = new Material(mat.shader);
        startUpdate = true;
    }

    private void OnDisable()
    {
        startUpdate = false;
        rawImage.texture = null;
        rawImage.enabled = false;
        this.enabled = false;
    }
}
