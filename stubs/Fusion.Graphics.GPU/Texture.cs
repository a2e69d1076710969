/*
 * Stand-in for the GPU layer's texture, which cannot be had: the renderer is not rebuilt here.
 * Load keeps the image's bytes and the sampling it is given; nothing is decoded or uploaded.
 */
using System.IO;
using System.Threading.Tasks;

namespace Fusion.Graphics.GPU {

public class Texture {

    public byte[]     Data        { get; private set; }
    public Scaling    Scaling     { get; private set; }
    public Mipmapping Mipmapping  { get; private set; }
    public Wrapping   Wrapping    { get; private set; }

    public async Task Load(Stream stream, Scaling scaling, Mipmapping mipmapping, Wrapping wrapping) {
        var memory = new MemoryStream();
        await stream.CopyToAsync(memory);
        Data       = memory.ToArray();
        Scaling    = scaling;
        Mipmapping = mipmapping;
        Wrapping   = wrapping;
    }
}

}
