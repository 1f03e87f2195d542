/*
 * Cubic Bézier curve from four control points, expanded once into polynomial coefficients.
 */
using UnityEngine;

// ベジェ曲線(3次：3つの制御点を持つ)
public class Bezier3 {
    Vector3 a;
    Vector3 x;
    Vector3 y;
    Vector3 z;

    // コンストラクタ
    public Bezier3(Vector3 a, Vector3 b, Vector3 c, Vector3 d) {
        this.a = a;
        this.x = -3f * a + 3f * b;
        this.y = 3f * a - 6f * b + 3f * c;
        this.z = -a + 3f * b - 3f * c + d;
    }

    // 指定したタイムにおけるポイントを取得
    public Vector3 GetPointAtTime(float t) {
            // Horner form of a + x·t + y·t² + z·t³: t = 0 gives a, and t = 1 sums to d.
            return a + (x + (y + z * t) * t) * t;
    }
}
