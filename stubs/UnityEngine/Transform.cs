// Stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition, _localScale = Vector3.one;
		internal Quaternion _localRotation = Quaternion.identity;

		// Replaces `old` as its object's transform (AddComponent<RectTransform>), keeping place and values.
		internal void TakeOver(Transform old)
		{
			_parent = old._parent; _children = old._children;
			_localPosition = old._localPosition; _localRotation = old._localRotation; _localScale = old._localScale;
			if (!(_parent is null)) _parent._children[_parent._children.IndexOf(old)] = this;
			foreach (Transform c in _children) c._parent = this;
			old._destroyed = true;
		}

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent is null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p) { return this == p || (!(_parent is null) && _parent.IsChildOf(p)); }

		public void SetParent(Transform p) { SetParent(p, true); }
		/// <summary>
		/// No check stops p from being this transform or one of its descendants, which Unity does
		/// not allow. Such a call here makes a loop that root and position would recurse around.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineHost.Refresh(gameObject);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t._children.Find(c => c.gameObject.name == part);
				if (t is null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent is null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent is null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent is null ? m : _parent.localToWorldMatrix * m;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
			return _parent is null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(_localRotation) * ((_parent is null ? p : _parent.InverseTransformPoint(p)) - _localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
	}
}
