/*
 * Applies visibility, position and left/right facing to every balloon in the list at once,
 * skipping null entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaMuk_FlyBalloon : MonoBehaviour {

  [SerializeField] List<GameObject> m_balloons;

  public void Show(bool isShow) {

    foreach (var balloon in m_balloons) {
      if (balloon != null) balloon.SetActive(isShow);
    }

  }

  public void SetPos(Vector3 pos) {

    foreach (var balloon in m_balloons) {
      // Only x and y follow pos; each balloon keeps its own z.
      if (balloon != null)
        balloon.transform.position = new Vector3(pos.x, pos.y, balloon.transform.position.z);
    }
  }

  public void SetLR(bool isFlip) {

    foreach (var balloon in m_balloons) {
      // Flipping turns each balloon 180 degrees about Y; otherwise its local rotation is reset to
      // none.
      if (balloon != null)
        balloon.transform.localRotation = Quaternion.Euler(0, isFlip == true ? 180 : 0, 0);
    }
  }
}
