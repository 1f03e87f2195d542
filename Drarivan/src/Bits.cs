/*
 * Stores a growable packed array of bits, eight per byte, read and written through the indexer and
 * saved to and from Base64 text. Get and Set both find bit i as bit position i & 7 of byte i >> 3.
 * Get only logs an error and returns false when the array is null or the index is past the end.
 * Set logs the same errors, then grows the array so the write still lands. Growing keeps the old
 * bytes.
 */
using UnityEngine;
using System;
using Unit32 = System.UInt32;
 
 public class Bits
{
	/// <summary>
	/// Packed storage, with the least significant bit first in each byte, so bit 10 is bit 2 of
	/// byte 1.
	/// </summary>
	private byte[]	m_array;
	/// <summary>
	/// Capacity in bits, normally the byte count times eight, so asking for 10 bits gives 16.
	/// </summary>
	private int m_length;

	public	Bits( int length )
	{
		NewArraySize( length );
	}

	/// <summary>
	/// A null or empty string leaves the array null, so any later Get logs an error and returns
	/// false.
	/// </summary>
	public Bits( string str )
	{
		SetString( str );
	}

	public bool this[int index]
	{
			get{ return Get( index ); }
			set{ Set( index, value ); }
	}

	public int Length
	{
		get{ return	m_length; }
	}

	/// <summary>
	/// Gives an empty string when nothing has been allocated; SetString turns the result back into
	/// the same bytes.
	/// </summary>
	public string ToString()
	{
		if( m_array == null )
		{
			return string.Empty;
		}

		return	Convert.ToBase64String( m_array );
	}

	public bool SetString( string str )
	{
		if( string.IsNullOrEmpty( str ) )
		{
			return false;
		}

		m_array = Convert.FromBase64String( str );
		// Every bit of the decoded bytes counts as valid, including any padding in the last byte.
		m_length = m_array.Length * 8;

		return	true;
	}

	private bool Get( int index )
	{
		if( m_array == null )
		{
			Debug.LogError( "Bit Array is null!!" );
			return	false;
		}

		if( index >= m_length )
		{
			Debug.LogError( "Bit Length Over!! " + index + " / " + m_length );
			return	false;
		}

		// index / 8,索引了byte数组
		// index % 8,用二进制表达所以对应bit位置
		// 1 << (index % 8)把对应bit置1
		// 于是m_array[index / 8]就与这个byte变量做&运算,结果非0表示该bit为1
		return	( m_array[ index >> 3 ] & ( 1 << ( index & 0x07 ) ) ) == 0 ? false : true;
	}

	private void Set( int index, bool isSet )
	{
		// An out-of-range or unallocated write logs an error, then grows the array instead of
		// failing.
		if( m_array == null || index >= m_length )
		{
			bool allocate = false;

			if( m_array == null )
			{
				Debug.LogError( "Bit Array is null!!" );
				allocate = true;
			}

			if( index >= m_length )
			{
				Debug.LogError( "Bit Length Over!! " + index + " / " + m_length );

				if( CalcArrayLength( index + 1 ) != CalcArrayLength( m_length ) )
				{
					allocate = true;
				}
				else
				{
					m_length = index + 1;
				}
			}

			if( allocate == true )
			{
				// Reallocates to cover index + 1 bits and keeps the old bytes; for example, index
				// 20 on a 16-bit array gives 3 bytes and a length of 24.
				CopyAndNewArray( index + 1 );
			}
		}

		if( isSet )
		{
			m_array[ index >> 3 ] |= (byte)( 1 << ( index & 0x07 ) );
		}else{
			m_array[ index >> 3 ] &= (byte)~( 1 << ( index & 0x07 ) );
		}
	}

	private	void NewArraySize( int	length )
	{
		// Rounds up to whole bytes: a length of 10 gives (10 + 7) >> 3 = 2 bytes and an m_length
		// of 16.
		m_length = ( ( length + 0x07 ) >> 3 ) * 8;
		m_array = new byte[ ( length + 0x07 ) >> 3 ];
	}

	private void CopyAndNewArray( int length )
	{
		// The old bytes are copied aside first because NewArraySize replaces m_array; the added
		// trailing bytes start at zero.
		byte[] tempArray = new byte[ m_array != null ? m_array.Length : 0 ];

		for( int i = 0; i < tempArray.Length; ++i )
		{
			tempArray[ i ] = m_array[ i ];
		}

		NewArraySize( length );
		
		for( int i = 0; i < tempArray.Length; ++i )
		{
			m_array[ i ] = tempArray[ i ];
		}
	}

	private	int CalcArrayLength( int length )
	{
		return	( length + 0x07 ) >> 3;
	}
}
