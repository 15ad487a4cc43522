/*
 * Marker component whose static check reports whether a single new touch lands inside the rect of
 * any blocker in the scene.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SFTouchBlocker : MonoBehaviour {

	public static bool IsTouchBlocked() {
		// Only one touch in its first frame is tested; multiple or held touches return false.
		if (Input.touchCount == 1) {
			var touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began) {
				//找到所有的object，然后看看需要被忽略的元素是否包括touch中的点
				var objs = Object.FindObjectsOfType<SFTouchBlocker>();
				foreach (var obj in objs) {
					var tran = obj.GetComponent<RectTransform>();
					if (tran == null) {
						continue;
					}

					// The touch's screen position is used directly as a world point before
					// conversion into the rect's local space.
					var target = tran.InverseTransformPoint(Input.touches[0].position);
					if (tran.rect.Contains(target)) {
						return true;
					}
				}
			}
		}

		return false;
	}
}
