/*
 * An Image that renders with an inverted stencil comparison, so it shows where a parent mask's
 * stencil does not match rather than where it does. materialForRendering clones the base material
 * and sets _StencilComp to NotEqual on the clone. The clone is destroyed when it is replaced or
 * when the component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

/// https://forum.unity.com/threads/2d-cutout-mask.406393/#post-3159325
public class EHCutoutMaskUI : Image
{
    Material CutoutMaterial;
    Material CutoutSource;

    public override Material materialForRendering
    {
        get
        {
            Material BaseMaterial = base.materialForRendering;
            // The clone is rebuilt only when the base material changes, so repeated calls reuse
            // it.
            if (CutoutMaterial == null || CutoutSource != BaseMaterial)
            {
                Destroy(CutoutMaterial);
                CutoutSource = BaseMaterial;
                CutoutMaterial = new Material(BaseMaterial);
                CutoutMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return CutoutMaterial;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(CutoutMaterial);
    }
}
