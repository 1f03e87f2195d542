/*
 * Walks a path made of child transforms named "1", "2", and so on, measured only in the XY plane.
 * Init collects the children in number order until the first missing name. It stores the length of
 * the closed loop, including the segment from the last point back to the first, in m_Distance, and
 * the length of the open path in m_Distance2. The GetPath overloads turn either a point number or
 * a fraction of one of those lengths into a position on the path.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecoSimplePath : MonoBehaviour {

    float	m_Distance;
	float	m_Distance2;
	Vector3[] m_Path;
	
	List<Transform> m_Object = new List<Transform>();

	void Awake()
	{
		Init();
	}
	// 初期化.
	public void Init()
	{
		// Skips rebuilding when the cached list already matches the current child count, so
		// repeated calls cost nothing.
		if( m_Object.Count > 0 && m_Object.Count == transform.childCount )
			return;

        m_Distance = 0;

		m_Distance2 = 0;
		
		m_Object.Clear();
		
		// 数を確定する.
		for( int ii = 1; ii < 100; ii++ )
		{
			Transform point = transform.FindChild(string.Empty + ii );
			
			if( point == null )
				break;
			
			if( point != null )
				m_Object.Add(point);
		}

        // For points (0,0), (3,0) and (3,4), the closed loop adds the 5-unit closing segment and
        // gives 12. The open path below gives 7.
        for (int ii = 0; ii < m_Object.Count; ii++)
        {
            m_Distance += Vector2.Distance(m_Object[ii].localPosition, m_Object[(ii + 1) % m_Object.Count].localPosition );
        }

        for (int ii = 0; ii < m_Object.Count-1; ii++)
        {
            m_Distance2 += Vector2.Distance(m_Object[ii].localPosition, m_Object[(ii + 1) % m_Object.Count].localPosition);
        }
	}


    // トータルで何パス目か取得.
	public float GetPathDistance( int index )
	{
		float distance = 0;
		
		for( int ii = 0; ii < index; ii++ )
		{
			distance += Vector2.Distance(m_Object[ii].localPosition, m_Object[(ii + 1) % m_Object.Count].localPosition );
		}
		
		return distance / m_Distance;
	}

	// 番号でサーチ.
	public Vector3 GetPath( int index )
	{
		if( m_Object == null)
			return Vector3.zero;
		
		if( m_Object.Count <= 0 )
			return Vector3.zero;
		
		if( index == 0 )
			return m_Object[ 0 ].localPosition;
		
		return m_Object[ index % m_Object.Count ].localPosition;
	}
	
	// パーセンテージでサーチ.
	public Vector3 GetPath( float per, ref int index )
	{
		if( per >= 1 )
			per %= 1.0f;

		float distance = m_Distance * per;
		float sum = 0;

		index = 0;
		
		for( int ii = 0; ii < m_Object.Count; ii++ )
		{
			// 地点取得.
			Vector3 p1 = m_Object[ ii % m_Object.Count].localPosition;
			Vector3 p2 = m_Object[ (ii + 1) % m_Object.Count].localPosition;

			// 距離をまず求める.
			float distance2 = Vector2.Distance(p1, p2);

            if (sum + distance2 >= distance)
			{
				// index is the number of the segment's end point, which on the closing segment
				// equals m_Object.Count.
				index = ii + 1;

				// 比率を求める.
                float rate = (distance - sum) / distance2;

				// 地点を求める.
                Vector3 v = Vector2.Lerp(p1, p2, rate);

				// 奥行きを調整する.
				v.z = ( p1.z - p2.z ) + p2.z;

				return v;
			}
			
			sum += distance2;
		}
		
		// Reached only if no segment matched, for example through float rounding at the very end
		// of the loop.
		return m_Object[0].localPosition;
	}
	


	public Vector3 GetReversPath(float per, ref int index)
	{
		return GetPath( 1.0f - per, ref index);
    }

    public Vector3 GetPath2(float per, ref int index)
    {
        float distance = m_Distance2 * per;
        float sum = 0;

        index = 0;

        for (int ii = 0; ii < m_Object.Count - 1; ii++)
        {
            // 地点取得.
            Vector3 p1 = m_Object[ii % m_Object.Count].localPosition;
            Vector3 p2 = m_Object[(ii + 1) % m_Object.Count].localPosition;

            // 距離をまず求める.
            float distance2 = Vector2.Distance(p1, p2);

            if (sum + distance2 >= distance)
            {
                index = ii + 1;

                // 比率を求める.
                float rate = (distance - sum) / distance2;

                // 地点を求める.
                Vector3 v = Vector2.Lerp(p1, p2, rate);

                // 奥行きを調整する.
                v.z = (p1.z - p2.z) + p2.z;

                return v;
            }

            sum += distance2;
        }

	return m_Object[m_Object.Count - 1].localPosition;
    }

    public Vector3 GetReversPath2(float per, ref int index)
    {
        return GetPath2(1.0f - per, ref index);
    }

	public float GetDistance()
	{
		return m_Distance;
	}
}
