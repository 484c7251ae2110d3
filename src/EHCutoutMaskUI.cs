using UnityEngine;
using UnityEngine.UI;

/// https://forum.unity.com/threads/2d-cutout-mask.406393/#post-3159325
public class EHCutoutMaskUI : Image
{
    public override Material materialForRendering
    {
        get
        {
            Material mat = new Material(base.materialForRendering);
            mat.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return mat;
        }
    }
}
