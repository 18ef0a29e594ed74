/*
 * Owns a ring of BitBullets through weak references and drives them as a group. It keeps an orbit
 * centre, a radius and a spin angle, and copies them into every live bit after each step.
 * initialize must come first, then addBitBullet for each bit, which re-spaces the slot angles.
 * FixedUpdate runs a small state machine (0 grows the radius while following the parent, 1
 * follows, 2 is thrown and widening, 3 is flying), drops dead bits, and throwBitBullet moves a
 * held ring into the thrown states. The controller destroys itself and its bits when the parent
 * dies, and destroys itself alone when its list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class BitBulletCtrl : MonoBehaviour
{
    protected WeakReferenceGeneric<CharaBehavior> _parentChara;
    Vector3 m_Position = Vector3.zero;
    List<WeakReferenceGeneric<BitBullet>> m_BitList = new List<WeakReferenceGeneric<BitBullet>>();
    private int m_state;
    protected Vector2 m_velocity;
    private float m_fdeltaRotValue;
    private float m_fRotRadius;
    private float m_fRotValue;
    private float m_fthrowRotRadius;
    private float m_fNowRotRadius;
    private float m_fState0Time;
    /// <summary>
    /// Set from the list count when bits are added or repositioned; the slot spacing divides by it.
    /// </summary>
    private int m_nBitNum;
    private int m_nBitMaxNum;

    public BitBulletCtrl() : base()
    {}

    internal int BitNum
    {
        get { return m_nBitNum;}
        set{m_nBitNum = value;}
    }

    internal int BitMaxNum
    {
        get{return m_nBitMaxNum;}
        set{m_nBitMaxNum = value;}
    }

    /// <summary>
    /// Starts in state 0 with radius 0, so the first second of FixedUpdate grows the ring outward.
    /// The centre starts at the parent's position, and vel is applied only after a throw.
    /// </summary>
    internal void initialize(CharaBehavior parent,Vector2 vel,float rotRadius,float throwRotRadius,float deltaRotValue)
    {
        m_nBitMaxNum = 5;
        _parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
        m_Position = parent._transform.position;
        m_fRotRadius = rotRadius;
        m_fthrowRotRadius = throwRotRadius;
        m_fdeltaRotValue = deltaRotValue;
        m_fNowRotRadius = 0.0f;
        m_state = 0;
        m_velocity = vel;
        m_fState0Time =0f;
    }

    /// <summary>
    /// Only a held ring (state 0 or 1) with a live parent switches to state 2 and clears the
    /// parent's BitBulletCtrl slot, which lets the parent hold a new ring. The timer reset happens
    /// in every case, and it makes state 2's two-second widening count from the throw.
    /// </summary>
    internal void throwBitBullet()
    {
        CharaBehavior parent = null;
    
        if (_parentChara != null)
        {
            parent = _parentChara.Target;
        }
        if (parent != null)
        {
            if (m_state == 0 || m_state ==1)
            {
                m_state =2;
                parent.BitBulletCtrl = null;
            }
        }
        m_fState0Time = 0.0f;
    }

    internal void addBitBullet(BitBullet bit)
    {
        CharaBehavior parent = null;

        if (_parentChara != null)
        {
            parent = _parentChara.Target;

            // A dead or missing parent makes the controller destroy itself and every bit already
            // in its list. The bit being passed in is not in the list yet, so it is left alone.
            if (parent == null || !parent.IsAlive())
            {
                bitAllClear();
                m_BitList.Clear();
                UnityEngine.Object.Destroy(this.gameObject);
                return;
            }
        }
        m_Position = parent._transform.position;
        WeakReferenceGeneric<BitBullet> bitTemp = new WeakReferenceGeneric<BitBullet>(bit);
        m_BitList.Add(bitTemp);
        m_nBitNum  = m_BitList.Count;
        // Passing true re-spaces every slot angle. For example, three bits get 0, 120 and 240
        // degrees.
        reposition(true);
    }

    void FixedUpdate()
    {
        float deltaTime = BattleManager.GetDeltaTime();
     
        m_fState0Time += deltaTime;
        CharaBehavior parentChara = null;
        
        if (_parentChara != null)
        {
            parentChara = _parentChara.Target;
            
            if (parentChara == null || !parentChara.IsAlive())
            {
                bitAllClear();
                m_BitList.Clear();
                // The cast to object bypasses Unity's overloaded null check, so a parent that is
                // destroyed but still referenced still gets its slot cleared.
                if ((object)parentChara != null)
                {
                    parentChara.BitBulletCtrl = null;
                }
                UnityEngine.Object.Destroy(this.gameObject);
                return;
            }
        }
        //! note 生成時動作
        //生成した時の回転処理
        if (m_state == 0)
        {
            // The radius grows linearly over the first second. With rotRadius 2 it is 1 at 0.5 s;
            // after that it is pinned to rotRadius and the state becomes 1.
            if (m_fState0Time < 1.0f)
            {
                m_fNowRotRadius = m_fRotRadius * m_fState0Time;
            }
            else
            {
                m_fNowRotRadius = m_fRotRadius;
                m_state =1;
            }
            m_Position = parentChara._transform.position;
        }else if (m_state == 1)
        {
            m_Position = parentChara._transform.position;
        }
        else if (m_state == 2)
        {
            //! note 弾発射の動作
            //発射
            float tempRot = m_fState0Time /2.0f;
            // tempRot is the fraction of the two-second widening. For example, rotRadius 1 and
            // throwRotRadius 3 give radius 2 at 1 s. The widening starts from the full rotRadius,
            // whatever radius state 0 had reached when the throw came.
            if (tempRot >= 1.0f)
            {
                m_state++;
                m_fNowRotRadius = m_fthrowRotRadius;
            }
            else
            {
                 m_fNowRotRadius = m_fRotRadius + ((m_fthrowRotRadius - m_fRotRadius) * tempRot);
            }
            // From the throw on, the centre no longer follows the parent and moves by vel per
            // second.
            m_Position += new Vector3((m_velocity.x * deltaTime), (m_velocity.y * deltaTime), 0.0f);
        }else
        {
            //! note 弾発射中の動作
            m_Position += new Vector3((m_velocity.x * deltaTime), (m_velocity.y * deltaTime), 0.0f);
        }
     
        // Spin accumulates in degrees; only values above 360 are brought back by 360.
        m_fRotValue += m_fdeltaRotValue * deltaTime;
        if (m_fRotValue > 360)
        {
            m_fRotValue -= 360;
        }
        // Walks the list backwards so that a removal doesn't shift entries not yet visited.
        for (int i = (m_BitList.Count - 1); i >= 0; i--)
        {
            WeakReferenceGeneric<BitBullet> weakBit = m_BitList[i];
            if (weakBit == null || weakBit.Target == null)
            {
                m_BitList.Remove(weakBit);
            }
        }
        // Passing false keeps each bit's slot angle, so gaps left by destroyed bits stay open.
        reposition(false);

    }

    void reposition(bool bAdd)
    {
        if (m_BitList.Count > 0)
        {
            m_nBitNum = m_BitList.Count;
            int i=0; 
            foreach (WeakReferenceGeneric<BitBullet> weakBit in m_BitList)
            {
                if (weakBit == null)
                {
                    continue;
                }
                BitBullet bit = weakBit.Target;
                if (bit == null)
                {
                    continue;
                }
                if (bAdd)
                {
                    // i counts only live bits, while m_nBitNum counts every list entry, so the
                    // slots are spread over the full count.
                    bit.baseRotValue = 360.0f * i / m_nBitNum;
                }
                bit.RotRadius    = m_fNowRotRadius;
                bit.basePosition = m_Position;
                bit.RotValue     = m_fRotValue;
                bit.BitBulletState = m_state;
                i++;
            }
        }
        else
        {
            // An empty list ends the controller, and that includes the case where every bit has
            // been removed as destroyed.
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    private void bitAllClear()
    {
        foreach (WeakReferenceGeneric<BitBullet> weakBit in m_BitList)
        {
            if (weakBit == null)
            {
                continue;
            }
            BitBullet bit = weakBit.Target;
            if (bit == null)
            {
                continue;
            }
            UnityEngine.Object.Destroy(bit.gameObject);
        }

    }
}
