/*
 * Moves an object in an orbit around parent. StartMove works only while _move is false: it places
 * the object radius units along x from parent at height -5, starts ResourceMgr's LoadNextDolphin
 * coroutine and sets _move. Update turns it 20 degrees per second about the vertical axis through
 * parent. Only MoveWithUser stops when _move is false; RandomOnTheScene keeps orbiting.
 */
using UnityEngine;
public class DolphinController : MonoBehaviour
{

    public enum MoveType
    {
        MoveWithUser = 0x01,
        RandomOnTheScene = 0x02

    }

    public bool _move;
    public Transform parent;
    public float _Radius;

    public MoveType _MoveType = MoveType.RandomOnTheScene;


    // Use this for initialization
    void Start()
    {

    }

    public void StartMove(float radius,MoveType type)
    {
        if(!_move)
        {
            _MoveType = type;
            _Radius = radius;
            transform.position = new Vector3( parent.position.x +radius, -5f, parent.position.z);
            StartCoroutine(ResourceMgr._Instance.LoadNextDolphin());
            _move = true;
        }     
    }

    public void SetDontMove()
    {
        _move = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(!_move && _MoveType == MoveType.MoveWithUser)
        {
            return;
        }

         transform.RotateAround(parent.position, Vector3.up, -Time.deltaTime * 20);

    }
}
