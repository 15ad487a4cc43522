/*
 * Centers a glow on CenterObject and scales it to the renderer's world bounds every frame.
 */
using UnityEngine;

public class SFBlobGlow : MonoBehaviour {

	public Transform CenterObject;
	public Transform GooTransform;
    public SkinnedMeshRenderer Renderer;

	void LateUpdate () {
		transform.position = CenterObject.position;
		CalculateScale();
	}

	private void CalculateScale()
	{
		var width = this.Renderer.bounds.size.x;
		var height = this.Renderer.bounds.size.y;
        // A bounds width of 2.4 gives scale 5; z scale is set to 0.
        var scale = 5.0f*width / 2.4f;
        var scaleY = 5.0f*height / 2.4f;
		transform.localScale = new Vector3(scale,scaleY,0);

	}
}
