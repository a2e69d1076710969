/*
 * Stand-in for the GPU layer's shader program, which cannot be had: the renderer is not rebuilt
 * here. It keeps the uniform and varying declarations and the shader text it is given, and draws
 * nothing.
 */
using System.Collections.Generic;

namespace Fusion.Graphics.GPU {

public class Program {
    public Program(params string[] attributes) {
        Uniform    = new List<string>();
        Varying    = new List<string>();
    }

    public List<string> Uniform        { get; private set; }
    public List<string> Varying        { get; private set; }
    public string       VertexShader   { get; set; }
    public string       FragmentShader { get; set; }

    public void SetUniform(string name, object value) {
    }

    public void Use(Blend blend, Cull cull, Depth depth) {
    }
}

}
