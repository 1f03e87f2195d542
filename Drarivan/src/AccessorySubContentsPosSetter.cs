/*
 * Rearranges an item's text lines whenever a color variation row is shown or hidden. Update
 * watches the locater's activeSelf and acts only when it changes, tracked by
 * m_IsColorVariationLocaterActived. While the locater is active it takes the first row, the first
 * two texts move down to rows two and three, and the third text is hidden. When the locater goes
 * inactive, the texts return to their own rows and the third is shown again.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessorySubContentsPosSetter : MonoBehaviour
{
	/// <summary>
	/// Needs at least three row and three column positions, and the text and variation lists need
	/// three entries each.
	/// </summary>
	[SerializeField]
	private List<Vector3> ROW_POSITION;

	[SerializeField]
	private List<Vector3> COL_POSITION;

	[SerializeField]
	private List<TextMeshHelper> m_TextContents;

	[SerializeField]
	private GameObject m_ColorVariationLocater;

	[SerializeField]
	private List<exSprite> m_ColorVariations;

	/// <summary>
	/// Starts false, so nothing moves until the locater is first seen active.
	/// </summary>
	private bool m_IsColorVariationLocaterActived;

	private void Update()
	{
		if (this.m_ColorVariationLocater.activeSelf && !this.m_IsColorVariationLocaterActived) {
			this.m_ColorVariationLocater.transform.localPosition = this.ROW_POSITION[0];
			this.m_TextContents[0].transform.localPosition = this.ROW_POSITION[1];
			this.m_TextContents[1].transform.localPosition = this.ROW_POSITION[2];
			this.m_TextContents[2].gameObject.SetActive(false);
			// The variation swatches get the same column positions in both branches.
			this.m_ColorVariations[0].transform.localPosition = this.COL_POSITION[0];
			this.m_ColorVariations[1].transform.localPosition = this.COL_POSITION[1];
			this.m_ColorVariations[2].transform.localPosition = this.COL_POSITION[2];
			this.m_IsColorVariationLocaterActived = true;
		}
		if (!this.m_ColorVariationLocater.activeSelf && this.m_IsColorVariationLocaterActived) {
			this.m_TextContents[0].transform.localPosition = this.ROW_POSITION[0];
			this.m_TextContents[1].transform.localPosition = this.ROW_POSITION[1];
			this.m_TextContents[2].transform.localPosition = this.ROW_POSITION[2];
			this.m_TextContents[2].gameObject.SetActive(true);
			this.m_ColorVariations[0].transform.localPosition = this.COL_POSITION[0];
			this.m_ColorVariations[1].transform.localPosition = this.COL_POSITION[1];
			this.m_ColorVariations[2].transform.localPosition = this.COL_POSITION[2];
			this.m_IsColorVariationLocaterActived = false;
		}
	}
}
