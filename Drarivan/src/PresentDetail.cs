/*
 * Exposes a PresentDetailModel on a component so it can be assigned in the inspector.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Shop/PresentDetail")]
public class PresentDetail : MonoBehaviour {

	public PresentDetailModel m_PresentDetail;
}
