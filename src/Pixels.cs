using System;

/// <summary>
/// Pixel read-back holder of the GPU tab (GPU.gpu_pixels). The tab reads the screen into
/// gpu_texture instead, so nothing reads or writes this yet.
/// </summary>
[Serializable]
public class Pixels
{
}
