/*
 * Builds an outline mesh with BMTool, either around a set of grid points or around a rectangle,
 * and assigns it to this object's MeshFilter. The inspector sizes are percentages scaled by
 * blockScale. Each rebuild destroys the previous mesh first. AnimateTex scrolls the material's
 * main texture sideways every frame.
 */
using UnityEngine;
using System.Collections;
using BMCommon;

public class DashBound : MonoBehaviour
{
    Mesh mesh;
    public float border;
    public float blockScale = 1;
    public float round = 7;
    public float lineWidth = 15;
    public float lineUVScale = 3;
    public Point[] points;

    /// <summary>
    /// Rebuilds from the serialized points each time the object is enabled.
    /// </summary>
    void OnEnable ()
    {
        SetBlockPositions(points);
    }

    public void SetBlockPositions(Point[] blks)
    {
        float borderWidth = blockScale * border * 0.01f;
        float radius = blockScale * round * 0.01f;
        float scaledLineWidth = blockScale * lineWidth * 0.01f;
        float uvScale = lineUVScale;

        // destroy before mesh
        if (mesh != null)
        {
            // DestroyImmediate, with destroying assets allowed, frees the replaced mesh at once
            // before the new one is made.
            DestroyImmediate(mesh, true);
            mesh = null;
        }

        mesh = BMTool.CreateBoundMeshFromBlocks(
                blks
            , blockScale
            , borderWidth
            , radius
            , scaledLineWidth
            , uvScale
            , BMCommon.LineOffset.Centered
            , BMCommon.LineOffset.Centered
        );

        GetComponent<MeshFilter>().sharedMesh = mesh;  
    }

    public void SetRect(Rect rc)
    {
        // Unlike in SetBlockPositions, the corner radius here scales with the rectangle's width:
        // width 2 and round 7 give 0.14.
        float radius = rc.width * round * 0.01f;
        float scaledLineWidth = blockScale * lineWidth * 0.01f;
        float uvScale = lineUVScale;

        // destroy before mesh
        if (mesh != null)
        {
            DestroyImmediate(mesh, true);
            mesh = null;
        }

        mesh = BMTool.CreateBoundMeshFromRect(
            rc,
            scaledLineWidth,
            radius,
            uvScale,
            BMCommon.LineOffset.Centered
        );

        GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    public void AnimateTex()
    {
        StartCoroutine(coTexOffset());
    }

    IEnumerator coTexOffset()
    {
        while (true)
        {
            // Time.time % 1 runs from 0 to 1 each second, so the offset wraps once a second.
            // Changing sharedMaterial affects every renderer that uses that material.
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(-(Time.time % 1), 0));
            yield return null;
        }
    }
}
