/*
 * Feeds a rotation angle and the center of the sprite's atlas region to the renderer's material as
 * the shader parameters _Angle and _CenterPoint.
 */
using UnityEngine;

[System.Serializable]
public class AngleShader : MonoBehaviour {
	private exSprite spr;
	private int idx;
	private exAtlas.Element atlas_el;

	public virtual void OnSetSprite(exSprite spr) {
		this.spr = spr;
		this.idx = spr.index;
		this.atlas_el = spr.atlas.elements[this.idx];
		
		// The center is the middle of the element's coords rectangle; for example, xMin 0.25 and
		// width 0.5 give x 0.5.
		var point = new Vector4(atlas_el.coords.xMin + atlas_el.coords.width / 2, atlas_el.coords.yMin + atlas_el.coords.height/2, 0, 0);
        renderer.material.SetVector("_CenterPoint", point);
    }
    public virtual object angle {
        set { renderer.material.SetFloat("_Angle", Boo.Lang.Runtime.RuntimeServices.UnboxSingle(value)); }
    }
}
