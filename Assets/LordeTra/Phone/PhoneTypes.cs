/*
 * Phone-side types for syncing images between the phone and the table, plus the effect state
 * contract and content categories.
 */
namespace LordeTra.Phone
{
    /// <summary>
    /// Numbering starts at 1, so a default value of 0 is neither member.
    /// </summary>
    public enum ImageShowState : int
    {
        OnTop = 1,
        DontChange = 2
    }

    public struct ImageSynMoveAndScale
    {
        public int imageid;
        public double width;
        public double offset_x;
        public double offset_y;
    }

    /// <summary>
    /// Unlike ImageSynMoveAndScale, sizes and offsets arrive as strings, and callers must parse
    /// them before use.
    /// </summary>
    public struct P2T_SynImage
    {
        public int imageid;
        public string width_inch;
        public string height_inch;
        public string x_offset;
        public string y_offset;
    }

    /// <summary>
    /// PhoneManager enters the effect when a phone's effect opens, and RippleEffect exits it when
    /// the last phone leaves.
    /// </summary>
    public interface PhoneEffect
    {
        PhoneEffectStyle GetPhoneEffectStyle();
        void Effect_Enter();
        void Effect_Update();
        void Effect_Exit();
    }

    public enum PhoneEffectStyle : int
    {
        Zou,
        Liu
    }

    public enum UpdateType : int
    {
        Image,
        Video,
        Doc
    }

    public struct VideoPicture
    {
        public string name;
        public string videoName;
    }
}
