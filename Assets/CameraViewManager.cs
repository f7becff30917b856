/*
 * A lazily created singleton that gives screen-based positions for the main camera.
 * GetRandomPosInView turns the screen size plus a padding value into half-extents on the ground
 * plane and stores them. It then picks a random x and z within those extents at the given y.
 * GetViewPos returns the extents from the last such call, which are zero before any call.
 * GetRangdomValueInView picks a random pixel on the screen.
 */
using UnityEngine;



public class CameraViewManager
{

    private static CameraViewManager _me;
    private CameraViewManager() {}
    public static CameraViewManager _Instance
    {
        get
        {
            if (_me == null)
            {
                _me = new CameraViewManager();
            }
            return _me;
        }
    }


   private float   _screenWidth;
   private float    _screenHeight;
   private float _randomValue = 10;

    public float _RandomValue
    {
        get { return _randomValue; }
        set
        {
            this._randomValue = value;
        }
    }

    private Vector2 _viewPortSize   =Vector2.zero;

    private Rect m_screenRect = new Rect(0, 0, Screen.width, Screen.height);

    public Vector3      GetRandomPosInView(int yDistance)
    {
        Vector3 pos = new Vector3(0, yDistance, 0);

        // Without a main camera, this logs the active scene's name and returns a point on the y
        // axis.
        if (Camera.main == null)
        {
            Debug.LogError("设置当前场景的主摄像机" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return pos;
        }
        var farPlane    = Camera.main.farClipPlane;
        var height      = Camera.main.transform.position.y;

        _screenWidth = Screen.width +   _RandomValue;
        _screenHeight = Screen.height + _RandomValue;
        // The half-extents equal half the padded screen size times camera height divided by the
        // far plane. For example, at 1920x1080 with padding 10, height 50 and far plane 1000, they
        // are 1930/2*0.05 = 48.25 and 1090/2*0.05 = 27.25.
        _viewPortSize = new Vector2(_screenWidth / 2 * height / farPlane, _screenHeight / 2 * height / farPlane);
        pos.x = Random.Range(-_viewPortSize.x, _viewPortSize.x);
        pos.z = Random.Range(-_viewPortSize.y, _viewPortSize.y);
        return pos;
    }
    public Vector3 GetViewPortLeftPos(int yDistance,bool needMinus = true)
    {
        // Converts the screen point (-5, -5), just past the bottom-left corner, at depth yDistance
        // into world space.
        return Camera.main.ScreenToWorldPoint(new Vector3(-5, -5, yDistance));
    }

    public Vector2 GetRangdomValueInView()
    {

        Vector3 valueRange = new Vector2(Screen.width, Screen.height);
        // Integer Random.Range excludes its maximum, so x falls between 0 and width-1.
        int  x_value = Random.Range(0, (int)valueRange.x);
        int y_value = Random.Range(0, (int)valueRange.y);

        return  new Vector2(x_value, y_value);

    }


    public Vector2 GetViewPos()
    {
    return _viewPortSize;
    }


    
}
