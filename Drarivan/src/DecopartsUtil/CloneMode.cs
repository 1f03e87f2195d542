/*
 * Picks how a clone is placed: following its parent, or keeping its rotation.
 */
using UnityEngine;

namespace DecopartsUtil
{
	// 複製する際の処理を変更するもの
	public enum CloneMode
	{
        FollowParent,  //! 親の場所を参照する場合 
        KeepRotate, //! 回転を維持して生成する場合場合     
    }
}
