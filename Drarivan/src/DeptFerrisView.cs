/*
 * Draws the Ferris wheel and places its gondolas. It runs in edit mode too, so Awake also collects
 * the gondola components in the editor. SetRotate tilts the view by 30 degrees and yaws it by plus
 * or minus 45 degrees depending on the turn. It spins the ring about Z, reversed when turned, and
 * hands each gondola its angle. It then places each gondola on a circle and overrides its depth by
 * angle band so nearer gondolas draw in front.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeptFerrisView : MonoBehaviour {

    [SerializeField]
    private exAtlas ringSpriteAtlas;
    [SerializeField]
    private string ringSpriteName;
    [SerializeField]
    private GameObject ringMeshObject;
    [SerializeField]
    private float ringRadius = 5;
    [SerializeField]
    private int ringParition = 12;
    [SerializeField]
    private GameObject[] gondolas;
    [SerializeField]
    private float[] gondolaPositionAngle;
    [SerializeField]
    private Vector3 gondolaOffset;
    [SerializeField]
    private float gondolaRotateRadius = 4.5f;
    [SerializeField]
    private float firstGondolaZ = -0.5f;
    [SerializeField]
    private float secondGondolaZ = -0.45f;
    [SerializeField]
    private float thirdGondolaZ = -0.4f;
    [SerializeField]
    private float fourthGondolaZ = -0.4f;
    [SerializeField]
    private float defaultGondolaZ = -0.3f;
    [SerializeField]
    private Vector2 gondolaScale = new Vector2(0.033f, 0.033f);

    private DeptFerrisGondola[] deptFerrisGondola;
    
    private Quaternion eyeRotate;

    private DeptFerris deptFerris;

    public DeptFerrisGondola[] GetGondolas()
    {
        return deptFerrisGondola;
    }

	void _Initialize()
	{
        deptFerris = GetComponent<DeptFerris>();

        // ゴンドラ用DecopartsManager取得
        deptFerrisGondola = new DeptFerrisGondola[gondolas.Length];
        for (int i = 0; i < gondolas.Length; i++)
        {
            deptFerrisGondola[i] = gondolas[i].GetComponent<DeptFerrisGondola>();
            deptFerrisGondola[i].SetSpriteScale(gondolaScale);
        }
	}

    public void SetRotate(float angle)
    {
        bool turn = deptFerris.IsTurned();
        eyeRotate = Quaternion.Euler(30, 0, 0) * (turn ? Quaternion.Euler(0, 45, 0) : Quaternion.Euler(0, -45, 0));

        Quaternion rotation = eyeRotate * Quaternion.AngleAxis(angle, turn ? new Vector3(0, 0, -1) : new Vector3(0, 0, 1));
        ringMeshObject.transform.localRotation = rotation;

        Vector3 wheelPosition = deptFerris.RevisionTurn(gondolaOffset) + ringMeshObject.transform.localPosition;
        
        for (int i = 0; i < gondolaPositionAngle.Length; i++)
        {
            // Each gondola's angle is the wheel angle plus its fixed offset on the ring; the
            // gondola wraps it to under 360.
            deptFerrisGondola[i].Angle = angle + gondolaPositionAngle[i];

            float radian = gondolaPositionAngle[i] * Mathf.Deg2Rad;
            // The X term is mirrored when turned, matching the reversed spin axis.
            float localx = Mathf.Cos(radian) * (turn ? -gondolaRotateRadius : gondolaRotateRadius);
            float localy = Mathf.Sin(radian) * gondolaRotateRadius;
            // The spin reaches the position only through rotation, because the circle point uses
            // the fixed offset alone.
            Vector3 localPosition = rotation * new Vector3(localx, localy, 0) + wheelPosition;

            // ゴンドラの角度によって、配置を前に出したり、後ろに出したりする.
            if (deptFerrisGondola[i].Angle >= 0 && deptFerrisGondola[i].Angle < 150)
            {
                localPosition.z = firstGondolaZ;
            }
            else if (deptFerrisGondola[i].Angle >= 150 && deptFerrisGondola[i].Angle < 170)
            {
                localPosition.z = secondGondolaZ;
            }
            else if (deptFerrisGondola[i].Angle >= 170 && deptFerrisGondola[i].Angle < 340)
            {
                localPosition.z = thirdGondolaZ;
            }
            else if (deptFerrisGondola[i].Angle >= 340 && deptFerrisGondola[i].Angle < 360)
            {
                localPosition.z = fourthGondolaZ;
            }
            else
            {
                localPosition.z = defaultGondolaZ;
            }

            gondolas[i].transform.localPosition = localPosition;
        }
    }

    void Awake()
    {
		_Initialize();
    }
}
