/*
 * Turns serialized sprite data, grouped into packs of an atlas or material plus sprite
 * descriptors, into renderable objects in one of two ways. Restore runs from Awake when
 * restoreOnAwake is set. It bakes each pack into one mesh, placed on this object when there is
 * exactly one pack and otherwise on a child named p, and records those hosts in m_PackObjects.
 * Unpack instead creates one live exSprite child per descriptor and then empties packList.
 * DestroyPackObject undoes Restore so that it can run again. AddPackSpriteToMesh and
 * AnchorToVector compute each quad's vertices, UVs and colours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * Unpack => 細かいオブジェクトに分解される
 * Restore => packObject から MeshObject を Restore
 * 
 */

public class exSpritePacker : MonoBehaviour
{
    /// <summary>
    /// Layer given to this object in Restore and to every object that Restore or Unpack creates.
    /// </summary>
    public int layerIndex = 0;

    /// <summary>
    /// When true, Restore removes this component once the meshes are built.
    /// </summary>
    public bool destroySelf = true;
    /// <summary>
    /// Lets Awake run Restore automatically.
    /// </summary>
    public bool restoreOnAwake = true;

    /// <summary>
    /// 個々のスプライトの情報
    /// </summary>
    [System.Serializable]
    struct PackSprite
    {
        /// <summary>
        /// Local pose relative to the packer; AddPackSpriteToMesh turns it into a TRS matrix, and
        /// Unpack copies it onto the child transform.
        /// </summary>
        public Vector3 transformPosition;
        public Quaternion transformRotation;
        public Vector3 transformScale;

        /// <summary>
        /// Element key looked up in the pack's atlas; it is not read when the atlas is null.
        /// </summary>
        public string guid;
        public exPlane.Anchor anchor;
        public Vector2 offset;
        public Vector2 shear;
        public Vector2 scale;
        public float width;
        public float height;
        public Color32 color;
        public bool useTextureOffset;
        public bool customSize;
    }

    [System.Serializable]
    struct Pack
    {
        /// <summary>
        /// With a null atlas, sprites render with pack.material and full-texture UVs; otherwise the
        /// atlas supplies UV rects and, when unpacked, the material.
        /// </summary>
        public exAtlas atlas;
        public Material material;
        public List<PackSprite> sprites;
    }

    /// <summary>
    /// Source data for both paths; after Unpack empties it, Restore builds nothing.
    /// </summary>
    [SerializeField]
    List<Pack> packList = new List<Pack>();

    /// <summary>
    /// Objects that received a baked mesh. While the list is non-empty, Restore does nothing. It is
    /// not serialized, so it starts empty on each load.
    /// </summary>
    [System.NonSerialized]
    List<GameObject> m_PackObjects = new List<GameObject>();

    /// <summary>
    /// Creates a live exSprite child per descriptor and then clears packList, so the data can be
    /// unpacked only once.
    /// </summary>
    public void Unpack()
    {
        var packList = this.packList;

        for (int i = 0, n = packList.Count; i < n; ++i)
        {
            var pack = packList[i];
            var sprites = pack.sprites;

            for (var j = 0; j < sprites.Count; ++j)
            {
                Restore(pack, sprites[j]);
            }
        }

        packList.Clear();
    }

    /// <summary>
    /// Builds a child named s at the sprite's stored local pose, with its own renderer and
    /// exSprite, and copies every stored property; without an atlas it keeps pack.material and
    /// skips SetSprite.
    /// </summary>
    exSprite Restore(Pack pack, PackSprite packSprite)
    {
        var go = new GameObject("s");
        var trans = go.transform;

        go.layer = layerIndex;

        trans.SetParent(transform);

        trans.localPosition = packSprite.transformPosition;
        trans.localRotation = packSprite.transformRotation;
        trans.localScale = packSprite.transformScale;

        var meshRender = go.AddComponent<MeshRenderer>();
        go.AddComponent<MeshFilter>();

        var atlas = pack.atlas;
        var exSprite = go.AddComponent<exSprite>();

        // NOTE: Assign material before setting values.
        meshRender.sharedMaterial = atlas == null ? pack.material : atlas.material;
        exSprite.anchor = packSprite.anchor;
        exSprite.offset = packSprite.offset;
        exSprite.shear = packSprite.shear;
        exSprite.scale = packSprite.scale;
        exSprite.width = packSprite.width;
        exSprite.height = packSprite.height;
        exSprite.color = packSprite.color;
        exSprite.useTextureOffset = packSprite.useTextureOffset;
        exSprite.customSize = packSprite.customSize;

        exSprite.dynamicAtlasAutoLoad = false;
        exSprite.loadAsync = false;
        exSprite.noRendererEnabled = false;

        // Set sprite after setting values.
        if (atlas != null)
        {
            exSprite.SetSprite(atlas, packSprite.guid, false);
        }

        // Mesh creation and Commit run last, after the material, the values and the sprite are all
        // in place.
        exSprite.CreateMeshIfNeeded();
        exSprite.Commit();

        return exSprite;
    }

    static Vector3 Division(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    /// <summary>
    /// Undoes Restore. This object, reused when there was one pack, loses only its MeshRenderer and
    /// MeshFilter because it also hosts this component, while created children are destroyed.
    /// Clearing the list lets Restore run again.
    /// </summary>
    public void DestroyPackObject()
    {
        var thisObject = gameObject;

        for (int i = 0; i < m_PackObjects.Count; ++i)
        {
            var obj = m_PackObjects[i];

            if (m_PackObjects[i] == thisObject)
            {
                GameObject.Destroy(obj.GetComponent<MeshRenderer>());
                GameObject.Destroy(obj.GetComponent<MeshFilter>());
            }
            else
            {
                GameObject.Destroy(obj);
            }
        }

        m_PackObjects.Clear();
    }

    public void Restore()
    {
        // Guards against building a second set of meshes before DestroyPackObject clears the list.
        if (m_PackObjects.Count > 0) return;

        var packList = this.packList;
        var packListCount = packList.Count;

        // With exactly one pack the mesh goes onto this object; with several, null makes
        // PackToMeshObject create one child per pack; zero packs build nothing.
        var thisObject = (packListCount == 1) ? gameObject : null;

        gameObject.layer = layerIndex;

        for (int i = 0; i < packListCount; ++i)
        {
            PackToMeshObject(thisObject, packList[i]);
        }

        // Destroy is deferred to the end of the frame and removes only this component, leaving the
        // baked objects in place.
        if (destroySelf)
        {
            GameObject.Destroy(this);
        }
    }

    void Awake()
    {
        if (restoreOnAwake) Restore();
    }

    void PackToMeshObject(GameObject packObject, Pack pack)
    {
        // Created children sit at the identity local transform, so the packer-local vertices
        // computed below land in the same place as they would on this object.
        if (packObject == null)
        {
            packObject = new GameObject("p");
            packObject.layer = layerIndex;

            var trans = packObject.transform;

            trans.SetParent(transform);

            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }

        // Recorded so that DestroyPackObject can remove every mesh host.
        m_PackObjects.Add(packObject);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Color32> colors = new List<Color32>();
        List<int> triangles = new List<int>();

        var sprites = pack.sprites;

        // Each sprite appends four vertices, UVs and colours plus six indices, which keeps the
        // lists aligned by index.
        for (int i = 0, n = sprites.Count; i < n; ++i)
        {
            AddPackSpriteToMesh(pack.atlas, sprites[i], vertices, uvs, colors, triangles);
        }

        var mesh = new Mesh();

        mesh.SetVertices(vertices);
        mesh.SetUVs(0, uvs);
        mesh.SetColors(colors);
        mesh.SetTriangles(triangles, 0);

        // Bounds are computed before UploadMeshData(true), which frees the CPU-side copy and makes
        // the mesh no longer readable.
        mesh.RecalculateBounds();
        mesh.UploadMeshData(true);

        var meshRender = packObject.AddComponent<MeshRenderer>();
        var meshFilter = packObject.AddComponent<MeshFilter>();

        meshFilter.sharedMesh = mesh;

        // NOTE: Assign material after all of renderer settings,
        //       due to Unity4.x doesn't handle the renderer's OnWillRenderObject callback.
        meshRender.sharedMaterial = pack.material;
        meshRender.useLightProbes = false;
        meshRender.receiveShadows = false;
    }

    /// <summary>
    /// mesh を作る
    /// </summary>
    void AddPackSpriteToMesh(exAtlas atlas, PackSprite packSprite,
                             List<Vector3> vertices,
                             List<Vector2> uvs,
                             List<Color32> colors,
                             List<int> triangles)
    {
        // Maps quad corners from sprite space into packer-local space using the stored pose, so
        // all sprites share one mesh without transforms of their own.
        var localToWorldMatrix = Matrix4x4.TRS(
            packSprite.transformPosition,
            packSprite.transformRotation,
            packSprite.transformScale
        );

        var offset = packSprite.offset;
        var scale = packSprite.scale;

        // Unit direction from the anchor toward the quad centre; multiplying it by the half-size
        // shifts the quad so that the anchor corner or edge sits at the offset.
        var anchorVector = AnchorToVector(packSprite.anchor);
        // 基準となるサイズ
        var baseMeshSize = new Vector2(packSprite.width, packSprite.height);
        // ハーフサイズ
        var halfBaseMeshSize = Vector2.zero;

        // Without an atlas the quad spans the whole texture. Example: width 100, height 50, scale
        // (2,1) and LowerLeft give a half-size of (100,25), and the offset moves by (100,25), so
        // before the matrix the quad covers x 0 to 200 and y 0 to 50.
        if (atlas == null)
        {
            // UV order matches the vertex order below: upper right, lower right, lower left, upper
            // left.
            uvs.Add(new Vector2(1.0f, 1.0f));
            uvs.Add(new Vector2(1.0f, 0.0f));
            uvs.Add(new Vector2(0.0f, 0.0f));
            uvs.Add(new Vector2(0.0f, 1.0f));
            // baseMeshSize (basemesh / 2) を中心にしているため 
            halfBaseMeshSize = baseMeshSize * 0.5f;
            var size = Vector2.Scale(halfBaseMeshSize, scale);

            offset += Vector2.Scale(anchorVector, size);

            halfBaseMeshSize.x = size.x;
            halfBaseMeshSize.y = size.y;
        }
        else
        {
            // The element's coords rect supplies the UV corners, in the same order as the no-atlas
            // case.
            var element = atlas.GetElementByGUID(packSprite.guid);
            var uv = element.coords;

            var maxU = uv.xMax;
            var minU = uv.xMin;
            var maxV = uv.yMax;
            var minV = uv.yMin;

            uvs.Add(new Vector2(maxU, maxV));
            uvs.Add(new Vector2(maxU, minV));
            uvs.Add(new Vector2(minU, minV));
            uvs.Add(new Vector2(minU, maxV));

            // The half-size is scaled here; without useTextureOffset, the offset is then shifted
            // by the anchor vector times this half-size, as in the no-atlas case.
            halfBaseMeshSize = baseMeshSize * 0.5f;
            halfBaseMeshSize.x *= scale.x;
            halfBaseMeshSize.y *= scale.y;

            // 描画に使うで
            if (packSprite.useTextureOffset)
            {
                // The trim rect and the original size place the trimmed image inside its untrimmed
                // frame, and the quad is offset by that placement.
                var r = element.trimRect;
                var center = r.center;
                var w = (float)element.originalWidth;
                var h = (float)element.originalHeight;

                if (packSprite.customSize == false)
                {
                    // Here w and h become half the original size. The x term is the trimmed
                    // centre's distance from the frame centre, and the y term is negated, treating
                    // trimRect y as growing downward. Example: original 100x80, trim centre
                    // (60,30), MiddleCenter and scale 1 grow the offset by (10,10).
                    w *= 0.5f;
                    h *= 0.5f;

                    // w * 0.5f の中心に来るよう補正
                    offset = new Vector2(
                        (offset.x + ((center.x - w) + (anchorVector.x * w)) * scale.x),
                        (offset.y + (-center.y + h + (anchorVector.y * h)) * scale.y)
                    );
                }
                else
                {
                    // In this branch w and h stay at the full original size, and each anchor has
                    // its own formula; anchors not listed leave adjustedPos at zero, so only the
                    // stored offset applies.
                    var adjustedPos = new Vector2();

                    if (packSprite.anchor == exPlane.Anchor.LowerCenter)
                    {
                        adjustedPos.x = ((-w + r.width) * 0.5f) + r.x;
                        adjustedPos.y = ((baseMeshSize.y * 0.5f) + h - r.yMax);
                    }
                    else if (packSprite.anchor == exPlane.Anchor.LowerLeft)
                    {
                        adjustedPos.x = (baseMeshSize.x * 0.5f) + r.x;
                        adjustedPos.y = ((baseMeshSize.y * 0.5f) + h - r.yMax);
                    }
                    else if (packSprite.anchor == exPlane.Anchor.LowerRight)
                    {
                        adjustedPos.x = -(baseMeshSize.x * 0.5f) - w + r.xMax;
                        adjustedPos.y = ((baseMeshSize.y * 0.5f) + h - r.yMax);
                    }
                    else if (packSprite.anchor == exPlane.Anchor.MiddleCenter)
                    {
                        adjustedPos.x = ((-w + r.width) * 0.5f) + r.x;
                        adjustedPos.y = ((h - r.height) * 0.5f) - r.y;
                    }
                    else if (packSprite.anchor == exPlane.Anchor.MiddleLeft)
                    {
                        adjustedPos.x = (baseMeshSize.x * 0.5f) + r.x;
                        adjustedPos.y = ((h - r.height) * 0.5f) - r.y;
                    }
                    else if (packSprite.anchor == exPlane.Anchor.MiddleRight)
                    {
                        adjustedPos.x = -(baseMeshSize.x * 0.5f) - w + r.xMax;
                        adjustedPos.y = ((h - r.height) * 0.5f) - r.y;
                    }
                    else if (packSprite.anchor == exPlane.Anchor.UpperCenter)
                    {
                        adjustedPos.x = ((-w + r.width) * 0.5f) + r.x;
                        adjustedPos.y = (-baseMeshSize.y * 0.5f) - r.y;
                    }
                    else if (packSprite.anchor == exPlane.Anchor.UpperLeft)
                    {
                        adjustedPos.x = (baseMeshSize.x * 0.5f) + r.x;
                        adjustedPos.y = (-baseMeshSize.y * 0.5f) - r.y;
                    }
                    else if (packSprite.anchor == exPlane.Anchor.UpperRight)
                    {
                        adjustedPos.x = -(baseMeshSize.x * 0.5f) - w + r.xMax;
                        adjustedPos.y = (-baseMeshSize.y * 0.5f) - r.y;
                    }

                    offset = new Vector2((offset.x + adjustedPos.x * scale.x),
                                         (offset.y + adjustedPos.y * scale.y));
                }
            }
            else
            {
                // baseMeshSize  (basemesh / 2) を中心にしているため 
                offset = new Vector2((offset.x + anchorVector.x * halfBaseMeshSize.x),
                                     (offset.y + anchorVector.y * halfBaseMeshSize.y));
            }
        }

        // Index of this quad's first vertex, captured before appending so that the triangles below
        // address only these four vertices.
        var i = vertices.Count;

        var shear = packSprite.shear;
        // Corners go upper right, lower right, lower left, upper left, and each step reuses the
        // coordinate changed at the previous step.
        if (shear == Vector2.zero) // 通常描画
        {
            var offset_x = offset.x;
            var offset_y = offset.y;
            var x = halfBaseMeshSize.x + offset_x;
            var y = halfBaseMeshSize.y + offset_y;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y)));

            y = -halfBaseMeshSize.y + offset_y;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y)));

            x = -halfBaseMeshSize.x + offset_x;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y)));

            y = +halfBaseMeshSize.y + offset_y;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y)));
        }
        else // x,y方向にシアー（スキュー）をかける版
        {

            // Shear applies after the offset, so it skews about the sprite origin rather than the
            // quad centre: x gains y*shear.x and y gains x*shear.y, e.g. shear (0.5,0) moves
            // corner (10,20) to (20,20).
            var offset_x = offset.x;
            var offset_y = offset.y;
            var shear_x = shear.x;
            var shear_y = shear.y;
            var xx = halfBaseMeshSize.x + offset_x;
            var yy = halfBaseMeshSize.y + offset_y;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(xx + yy * shear_x, yy + xx * shear_y)));

            yy = -halfBaseMeshSize.y + offset_y;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(xx + yy * shear_x, yy + xx * shear_y)));

            xx = -halfBaseMeshSize.x + offset_x;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(xx + yy * shear_x, yy + xx * shear_y)));

            yy = +halfBaseMeshSize.y + offset_y;

            vertices.Add(localToWorldMatrix.MultiplyPoint3x4(new Vector3(xx + yy * shear_x, yy + xx * shear_y)));
        }


        // One colour per vertex keeps the colour list aligned with the vertices.
        var color = packSprite.color;
        for (var j = 0; j < 4; ++j)
        {
            colors.Add(color);
        }

        // Triangles (0,1,2) and (0,2,3) over the corner order above together cover the quad.
        triangles.Add(i);
        triangles.Add(i + 1);
        triangles.Add(i + 2);
        triangles.Add(i);
        triangles.Add(i + 2);
        triangles.Add(i + 3);
    }

    /// <summary>
    /// x is +1 for left, −1 for right and 0 for centre; y is +1 for lower, −1 for upper and 0 for
    /// middle; any other value falls back to the centre.
    /// </summary>
    static Vector2 AnchorToVector(exPlane.Anchor anchor)
    {
        switch (anchor)
        {
            case exPlane.Anchor.LowerCenter: return new Vector2(0.0f, 1.0f);
            case exPlane.Anchor.LowerLeft: return new Vector2(1.0f, 1.0f);
            case exPlane.Anchor.LowerRight: return new Vector2(-1.0f, 1.0f);
            case exPlane.Anchor.MiddleCenter: return new Vector2(0.0f, 0.0f);
            case exPlane.Anchor.MiddleLeft: return new Vector2(1.0f, 0.0f);
            case exPlane.Anchor.MiddleRight: return new Vector2(-1.0f, 0.0f);
            case exPlane.Anchor.UpperCenter: return new Vector2(0.0f, -1.0f);
            case exPlane.Anchor.UpperLeft: return new Vector2(1.0f, -1.0f);
            case exPlane.Anchor.UpperRight: return new Vector2(-1.0f, -1.0f);
        }
        return new Vector2(0.0f, 0.0f);
    }

}
