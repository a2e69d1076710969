/*
 * Stand-in for the GPU layer's texture, which cannot be had: the renderer is not rebuilt here.
 * Load keeps nothing of the image or the sampling it is given; nothing is decoded or uploaded.
 */
using System.IO;
using System.Threading.Tasks;

namespace Fusion.Graphics.GPU {

public class Texture {
    public Task Load(Stream stream, Scaling scaling, Mipmapping mipmapping, Wrapping wrapping) {
        return Task.CompletedTask;
    }
}

}
