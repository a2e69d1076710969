/*
 * Stand-in for the GPU layer's vertex and index buffer, which cannot be had: the renderer is not
 * rebuilt here. It keeps the counts that Begin announced and the bytes that the vertex components
 * and indices it is given would take; Draw draws nothing and Dispose drops what was kept.
 */
using System;

namespace Fusion.Graphics.GPU {

public class Geometry : IDisposable {

    public Geometry(params Attrib[] attributes) {
    }

    public int       VertexCount { get; private set; }
    public int       IndexCount  { get; private set; }

    /// <summary>
    /// The bytes the buffer would take: four a vertex component and two an index.
    /// </summary>
    public long Size { get; private set; }

    public void Begin(Construct construct, int vertexCount, int indexCount) {
        VertexCount = vertexCount;
        IndexCount  = indexCount;
        Size        = 0;
    }

    public void Float2(float x, float y) {
        Size += 2 * 4;
    }

    public void Float3(float x, float y, float z) {
        Size += 3 * 4;
    }

    public void Float3(Float3 value) {
        Float3(value.X, value.Y, value.Z);
    }

    public void Index3(int a, int b, int c, int offset) {
        Size += 3 * 2;
    }

    public void Index3(UShort3 face, int offset) {
        Index3(face.X, face.Y, face.Z, offset);
    }

    public void End() {
    }

    public void Draw() {
    }

    public void Dispose() {
        Size        = 0;
        VertexCount = 0;
        IndexCount  = 0;
    }
}

}
