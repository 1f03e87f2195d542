/*
 * Moves one particle spawned by a RippleManager. Setup draws a lifetime, a start offset, a speed
 * and a scale from the manager's ranges. Update then moves the particle under gravity each frame
 * and lerps its colour and scale by the elapsed share of its lifetime. When the lifetime runs out,
 * the particle hands itself back through manager.Release.
 */
using UnityEngine;

public class Drop : MonoBehaviour
{
	[SerializeField]
    exSprite sprite;

    float t;
	float lifeTime;
	float beginScale;
	float lastScale;

    Vector3 beforePosition = Vector3.zero;
    Vector3 basePosition;
    Vector3 position;
    Vector3 speed;

    RippleManager manager;
    Vector2 baseScale;




    void Awake()
    {
        baseScale = sprite.scale;
    }




    public void Setup(RippleManager manager)
    {
        this.manager = manager;
        t = 0f;
        lifeTime = UnityEngine.Random.Range(manager.minLifeTime, manager.maxLifeTime);
        basePosition = manager.transform.position;
        position = new Vector3((UnityEngine.Random.Range(-manager.beginPositionX, manager.beginPositionX) + manager.beginPositionOffsetX),
                               (UnityEngine.Random.Range(-manager.beginPositionY, manager.beginPositionY) + manager.beginPositionOffsetY),
                                0.0f);
        position = Vector3.Scale(position, manager.transform.lossyScale);
        var rotate = manager.transform.rotation;
        speed = rotate * manager.speed + UnityEngine.Random.insideUnitSphere * manager.randomRange;
        position = rotate * position;

        // The y scale is flipped when moving left, so the sprite stays upright after being turned
        // to face its travel direction. Mathf.Sign(0) is 1, so zero horizontal speed counts as
        // rightward.
        baseScale.y = (Mathf.Sign(speed.x) > 0 ? Mathf.Abs(baseScale.y) : -Mathf.Abs(baseScale.y));

        beginScale = UnityEngine.Random.Range(manager.minFirstScale, manager.maxFirstScale);
        lastScale = beginScale * manager.lastScale;

        // Seeds the previous position one step behind the base, against the speed, so the first
        // _Update call already has a direction to face.
        beforePosition = basePosition - manager.worldRotate * speed;

        _Update(0, 0);
    }




    void _Update(float dt, float progress)
    {
        Color color = Color.Lerp(manager.beginColor, manager.endColor, progress);

        sprite.scale = baseScale * Mathf.Lerp(beginScale, lastScale, progress);
        sprite.color = color;
        speed += manager.gravity * dt;
        position += speed * dt;

        transform.position = basePosition + manager.worldRotate * position;
        Vector2 travel = (Vector2)(transform.position - beforePosition);
        // Rotation follows the on-screen displacement since the last frame, with z dropped.
        transform.rotation = Quaternion.FromToRotation(Vector3.right, (Vector3)travel);
		beforePosition = transform.position;
    }




    void Update()
    {
        float dt = Time.deltaTime;
        t += dt;
        if (t > lifeTime)
        {
            manager.Release(this);
            return;
        }

        // progress runs from 0 to 1 over the lifetime and drives both the colour and the scale lerps.
        _Update(dt, t / lifeTime);
    }
}
