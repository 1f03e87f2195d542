using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds Inspector-set facilities and clips; no behaviour is defined here.
/// </summary>
public class FacilityAnimationTool : MonoBehaviour {

  public const string sign = "___turn";

  [SerializeField] private ProcessingFacilityManager[] facilities;

  [SerializeField] private List<AnimationClip> targetAnimationClip;


}
