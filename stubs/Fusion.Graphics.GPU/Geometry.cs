/*
 * Stand-in for the GPU layer's vertex and index buffer, which cannot be had: the renderer is not
 * rebuilt here. Between Begin and End it keeps the vertex components and the indices it is given
 * (an index is offset by the index of the part's first vertex), with the counts that Begin
 * announced; Draw draws nothing and Dispose drops what was kept.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Graphics.GPU {

public class Geometry : IDisposable {
    private readonly List<float> vertices = new List<float>();
    private readonly List<int>   indices  = new List<int>();

    public Geometry(params Attrib[] attributes) {
    }

    public int       VertexCount { get; private set; }
    public int       IndexCount  { get; private set; }

    /// <summary>
    /// The bytes kept: four a vertex component and two an index.
    /// </summary>
    public long Size { get { return vertices.Count * 4L + indices.Count * 2L; } }

    public void Begin(Construct construct, int vertexCount, int indexCount) {
        VertexCount = vertexCount;
        IndexCount  = indexCount;
        vertices.Clear();
        indices.Clear();
    }

    public void Float2(float x, float y) {
        vertices.Add(x);
        vertices.Add(y);
    }

    public void Float3(float x, float y, float z) {
        vertices.Add(x);
        vertices.Add(y);
        vertices.Add(z);
    }

    public void Float3(Float3 value) {
        Float3(value.X, value.Y, value.Z);
    }

    public void Index3(int a, int b, int c, int offset) {
        indices.Add(a + offset);
        indices.Add(b + offset);
        indices.Add(c + offset);
    }

    public void Index3(UShort3 face, int offset) {
        Index3(face.X, face.Y, face.Z, offset);
    }

    public void End() {
    }

    public void Draw() {
    }

    public void Dispose() {
        vertices.Clear();
        indices.Clear();
        VertexCount = 0;
        IndexCount  = 0;
    }
}

}
