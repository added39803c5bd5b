/*
 * Runs an Object3D's move callbacks from Update as a small state machine. StartMove records the
 * ray and hit and makes the object unpickable. Update then calls OnMoveBegin until it returns
 * true, then OnMoving until it returns true, and after that OnMoving every frame. StopMove
 * restores pickability, and the next Update calls OnMoveEnd and returns to Still. SetObject3D must
 * be called before StartMove.
 */
using UnityEngine;
using MinoLix.Game;

// 对象移动的反向控制器
public class MonoActor : MonoBehaviour
{
    enum MoveState
    {
        Still,
        BeginMove,      // 测试是否有效的移动开启
        TestMove,       // 测试是否有效的移动进程
        Moving,         // 移动中
        EndMove,        //结束私有的移动
    }

    Object3D m_obj3D = null;
    MoveState m_CurState = MoveState.Still;
    Vector3 m_vInitHit = Vector3.zero;

    private MoveState CurState
    {
        get { return m_CurState; }
        set { m_CurState = value; }
    }

    public Object3D GetObject3D()
    {
        return m_obj3D;
    }

    public void SetObject3D(Object3D obj3D)
    {
        m_obj3D = obj3D;
    }

    //--------------------------------------------------
    public bool IsMoving()
    {
        // This stays false during BeginMove and TestMove, and becomes true only once OnMoving has
        // first returned true.
        return (CurState == MoveState.Moving);
    }

    Ray m_InitRay;

    public void StartMove(Ray initRay, Vector3 initHit)
    {
        // Ignored unless Still, including the frame between StopMove and the next Update.
        if (CurState == MoveState.Still)
        {
            this.m_obj3D.SetPickable(false);
            CurState = MoveState.BeginMove;
            m_InitRay = initRay;
            m_vInitHit = initHit;
        }
    }

    public void StopMove()
    {
        // Works from any state, Still included, in which case OnMoveEnd still runs on the next
        // Update.
        CurState = MoveState.EndMove;
        this.m_obj3D.SetPickable(true);
    }

    private void Update()
    {
        switch (CurState)
        {
            case MoveState.BeginMove:
                if (m_obj3D.OnMoveBegin(m_InitRay, m_vInitHit))
                {
                    CurState = MoveState.TestMove;
                }
                break;            
            case MoveState.TestMove:
                if (m_obj3D.OnMoving())
                {
                    CurState = MoveState.Moving;
                }
                break;
            case MoveState.Moving:
                m_obj3D.OnMoving();
                break;
            case MoveState.EndMove:
                // The state is reset before OnMoveEnd, so a StartMove issued from inside OnMoveEnd
                // is accepted.
                CurState = MoveState.Still;
                m_obj3D.OnMoveEnd();
                break;
            default:
                break;
        }
    }

}
