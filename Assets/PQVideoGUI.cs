/*
 * A UI graphic that shows a card's AVPro video: the player's current frame once there is one,
 * otherwise _defaultTexture (the card's picture), otherwise white. FaPaiAnimation puts it in place
 * of the card's RawImage when the card plays a video and gives it the card's material.
 */
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

public class PQVideoGUI : MaskableGraphic
{
    public MediaPlayer _mediaPlayer;
    public Texture _defaultTexture;

    private Texture _lastTexture;

    public override Texture mainTexture
    {
        get
        {
            if (HasValidTexture())
            {
                return _mediaPlayer.TextureProducer.GetTexture();
            }
            if (_defaultTexture != null)
            {
                return _defaultTexture;
            }
            return Texture2D.whiteTexture;
        }
    }

    public bool HasValidTexture()
    {
        return _mediaPlayer != null &&
            _mediaPlayer.TextureProducer != null &&
            _mediaPlayer.TextureProducer.GetTexture() != null;
    }

    void Update()
    {
        if (_lastTexture != mainTexture)
        {
            _lastTexture = mainTexture;
            SetVerticesDirty();
        }
        // Every frame, so the material picks up the newest video frame.
        SetMaterialDirty();
    }
}
