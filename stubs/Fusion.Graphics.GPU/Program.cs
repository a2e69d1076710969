/*
 * Stand-in for the GPU layer's shader program, which cannot be had: the renderer is not rebuilt
 * here. It keeps what it is given (attribute and uniform declarations, shader text, uniform values
 * and the blend, cull and depth state of its last use) and draws nothing.
 */
using System.Collections.Generic;

namespace Fusion.Graphics.GPU {

public class Program {
    private readonly Dictionary<string, object> uniformValues = new Dictionary<string, object>();

    public Program(params string[] attributes) {
        Attributes = attributes;
        Uniform    = new List<string>();
        Varying    = new List<string>();
    }

    public string[]     Attributes     { get; private set; }
    public List<string> Uniform        { get; private set; }
    public List<string> Varying        { get; private set; }
    public string       VertexShader   { get; set; }
    public string       FragmentShader { get; set; }

    public Blend Blend { get; private set; }
    public Cull  Cull  { get; private set; }
    public Depth Depth { get; private set; }

    public void SetUniform(string name, object value) {
        uniformValues[name] = value;
    }

    public object GetUniform(string name) {
        object value;
        return uniformValues.TryGetValue(name, out value) ? value : null;
    }

    public void Use(Blend blend, Cull cull, Depth depth) {
        Blend = blend;
        Cull  = cull;
        Depth = depth;
    }
}

}
