using UnityEngine;

public class ParticleEmitManager : MonoBehaviour
{
}
