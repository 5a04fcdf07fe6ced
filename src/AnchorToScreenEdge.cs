/*
 * Positions this object against the left or right edge of the target camera's view whenever it is
 * enabled, in edit mode as well as play mode. The x position is the world x of the edge's viewport
 * point plus OffsetFromEdge.x, and y is OffsetFromEdge.y alone. The camera is looked up once and
 * shared by every instance.
 */
using UnityEngine;


[ExecuteInEditMode()]
public class AnchorToScreenEdge : MonoBehaviour {

	private static Camera _targetCamera;
	public enum ScreenEdges {
		Left, Right, Top, Bottom
	}

	public ScreenEdges AnchorToEdge;
	public Vector3 OffsetFromEdge;
	
	/// <summary>
	/// Viewport coordinates: x 0 is the left edge of the view and x 1 the right edge.
	/// </summary>
	private Vector3 ScreenLeftPos = new Vector3(0.0f, 0.0f, 0);
	private Vector3 ScreenRightPos = new Vector3(1, 0, 0);
	private Vector3 targetPosition;
	
	public static Camera TargetCamera
	{
		get
		{
			// Found by the object name "Main Camera" and cached until that object is destroyed.
			if (_targetCamera == null) {
				_targetCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
			}
			return _targetCamera;
		}
	}
	/// <summary>
	/// The anchor is computed only here, so later camera moves or resizes take effect only after
	/// re-enabling.
	/// </summary>
	void OnEnable () {
		this.UpdateEdgeAnchor();
	}
	private void UpdateEdgeAnchor() {
		switch(this.AnchorToEdge) {
			case ScreenEdges.Left:
				Vector3 NewLeftAnchor = TargetCamera.ViewportToWorldPoint(this.ScreenLeftPos);
				this.targetPosition.x =  NewLeftAnchor.x + OffsetFromEdge.x;
				this.targetPosition.y = this.OffsetFromEdge.y;
				break;
			case ScreenEdges.Right:
				Vector3 NewRightAnchor = TargetCamera.ViewportToWorldPoint(this.ScreenRightPos);
				this.targetPosition.x =  NewRightAnchor.x + OffsetFromEdge.x;
				this.targetPosition.y = this.OffsetFromEdge.y;
				break;
		}
		this.transform.position = this.targetPosition;
	}
}
