using UnityEngine;

// ベジェ曲線(2次：2つの制御点を持つ)
public class Bezier2 {
    Vector3 a;
    Vector3 x;
    Vector3 y;

    // コンストラクタ
    public Bezier2(Vector3 a, Vector3 b, Vector3 c) {
        this.a = a;
        this.x = -a - a + b + b;
        this.y = a - b - b + c;
    }

    // 指定したタイムにおけるポイントを取得
    public Vector3 GetPointAtTime(float t) {
        return a + (x + y * t) * t;
    }

    // ベジェ曲線の長さを取得(かなり雑なやり方.......)
    public float GetLength() {
        Vector3 start, end;
        float length = 0f;
        start = new Vector3(0f, 0f, 0f);
        // 32 samples from t = 1/32 to 1, measured from the start point moved to the origin, since
        // a is dropped.
        float time = 1f / 32f;
        for (float i = time; i <= 1f; i += time) {
            end = (x + y * i) * i;
            // This adds each chord length, so the total approximates the arc length.
            length += (end - start).magnitude;
            start = end;
        }
        return length;
    }
}
