/*
 * Draws a live frame-time graph as a mesh of 120 vertical bars, with the oldest sample on the left
 * and the newest on the right. Update writes each frame's real-time duration into a ring buffer.
 * LateUpdate reads the buffer back in age order, turns each sample into a bar height and rebuilds
 * the quads through PushVert. Awake sizes and places the object relative to the screen aspect
 * ratio and gives it an unlit transparent material with a generated gradient texture.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof (MeshRenderer))]
[RequireComponent(typeof (MeshFilter))]
public class DebugFPS : MonoBehaviour
{
    private const int MAX_FRAME = 120;
    private const int AVARAGE_FRAME = 1; 

    /// <summary>
    /// Ring buffer with one slot more than the number of bars. It is static, so every DebugFPS
    /// instance shares it and the frame counter.
    /// </summary>
    static float[] frames = new float[MAX_FRAME + 1];
    static int frame = 0;
    private MeshFilter meshFilter;
    private Vector3[] verts = new Vector3[MAX_FRAME * 4];
    private Vector2[] uvs = new Vector2[MAX_FRAME * 4];
    private int[] tris = new int[MAX_FRAME * 6];
    /// <summary>
    /// Starts at zero, so the first sample holds the whole time since startup.
    /// </summary>
    private float beforeTime = 0;
    private Mesh panelMesh;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();

        var width = Screen.width;
        var height = Screen.height;
        this.transform.localScale = new Vector3(
            ((float)MAX_FRAME * width / height),
            (MAX_FRAME),
            0);
        this.transform.localPosition = new Vector3(
            -160f * width / height,
            40f,
            -300);
        GetComponent<MeshRenderer>().material.shader = Shader.Find("Unlit/Transparent");

        GetComponent<MeshRenderer>().material.mainTexture = this.CreateTexture();

    }

    void Update()
    {
        frame++;
        frames[frame % (MAX_FRAME + 1)] = Time.realtimeSinceStartup - beforeTime;
        beforeTime = Time.realtimeSinceStartup;
    }

    private Texture CreateTexture()
    {
        var size = 16;
        var colors = new Color[size * size];
        var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
        texture.filterMode = FilterMode.Point;
        for (var i = 0; i < size * size; i++)
        {
            // i / size is the pixel row, so x climbs from 0 on the first row to 15/16 on the last.
            // With point filtering each row stays a solid band.
            var x = (i / size) * 1f / size;
            colors[i] = new Color(x, 1f - x, 0, 0.6f);
        }
        texture.SetPixels(colors);
        texture.Apply(false);

        return texture;
    }

    private void LateUpdate()
    {
        var tmp = new float[AVARAGE_FRAME];
        var min = 0.16f;
        
        for (int i = 0; i < MAX_FRAME + 1; i++) {
            // frame + 1 is the slot that will be overwritten next, which is the oldest sample. So
            // i = 0 reads the oldest sample and i = 120 reads the one written this frame.
            var tick = (frame + i + 1) % (MAX_FRAME + 1);
            tmp[i % AVARAGE_FRAME] = frames[tick];
            // The first AVARAGE_FRAME samples only fill tmp. With the value 1, the oldest sample
            // (i = 0) is dropped and i = 1..120 become bars 0..119.
            if (i < AVARAGE_FRAME) continue;
            // The height is the sample divided by 0.16 s, so a 0.08 s frame gives 0.5. That height
            // is then multiplied by the object's y scale of 120.
            var v = (tmp.Average()) / min;
            PushVert(i - 1, v);
        }

        if (panelMesh == null) panelMesh = new Mesh();
        meshFilter.mesh = panelMesh;
        Mesh m = meshFilter.sharedMesh;

        m.name = "CustomPanel";
        // Vertices are assigned before triangles so that every index in tris refers to an existing
        // vertex.
        m.vertices = verts;
        m.triangles = tris;
        m.uv = uvs;
        m.RecalculateNormals();

        m.RecalculateBounds();
        m.Optimize();
    }

    private void PushVert(int i, float v)
    {
        // Bar i spans x from i/120 to (i+1)/120 and y from 0 to v. The UV v coordinate equals the
        // height, so taller bars sample further up the gradient rows.
        var unit = 1f / MAX_FRAME;
        var x = unit * i;

        verts[i * 4 + 0] = new Vector3(x + unit, v, 0);
        verts[i * 4 + 1] = new Vector3(x, 0, 0);
        verts[i * 4 + 2] = new Vector3(x, v, 0);
        verts[i * 4 + 3] = new Vector3(x + unit, 0, 0);

        uvs[i * 4 + 0] = new Vector2(1, v);
        uvs[i * 4 + 1] = new Vector2(0, 0);
        uvs[i * 4 + 2] = new Vector2(0, v);
        uvs[i * 4 + 3] = new Vector2(1, 0);

        tris[i * 6 + 0] = i * 4 + 0;
        tris[i * 6 + 1] = i * 4 + 1;
        tris[i * 6 + 2] = i * 4 + 2;
        tris[i * 6 + 3] = i * 4 + 0;
        tris[i * 6 + 4] = i * 4 + 3;
        tris[i * 6 + 5] = i * 4 + 1;
    }
}
