/*
 * Zoomable window over a fixed field rectangle. Scale is kept between 1 and 3, and each scale
 * change or shift re-clamps the view center so the scaled view stays inside the field. ViewVector,
 * FieldVector and ViewRect convert between field coordinates and view coordinates through the
 * scaled view.
 */
using System;
using UnityEngine;

namespace GalteVel
{
	[Serializable]
	public class Viewport
	{
		[SerializeField]
		private float scale = 1;
		[SerializeField]
		private Rect view = new Rect(-500, 500, 1000, 1000);
		private Rect field;
		
		private static readonly float minScale = 1;
		private static readonly float maxScale = 3;
		
		public Viewport (Rect inField)
		{
			field = inField;
		}
		
		public Rect Field
		{
			get
			{
				return field;
			}
		}
		
		public float Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = Mathf.Clamp (value, minScale, maxScale);
				ClampPosition();
			}
		}
		
		public Rect View
		{
			get
			{
				return view;
			}
		}
		
		public Vector2 ScaledSize
		{
			get
			{
				return view.size * scale;
			}
		}
		
		public Vector2 Size
		{
			get
			{
				return view.size;
			}
			set
			{
				// Resizes around the current center instead of the top-left corner.
				Vector2 center = view.center;
				view.size = value;
				view.center = center;
			}
		}
		
		public Rect ScaledView
		{
			get
			{
				Rect scaledView = View;
				Vector2 center = scaledView.center;
				scaledView.size = ScaledSize;
				scaledView.center = center;
				return scaledView;
			}
		}
		
		public void Shift (Vector2 distance)
		{
			// The shift is multiplied by scale, so the same distance moves the view further at a
			// larger scale.
			view.center += distance * scale;
			ClampPosition();
		}
		
		private void ClampPosition ()
		{
			Vector2 center = view.center;
			Vector2 size = this.ScaledSize * 0.5f;
			float halfFieldWidth = Field.size.x * 0.5f;
			// For example, a field of (0,0,1000,1000) and a 200-wide view at scale 2 give a half
			// width of 200, so center.x is clamped to [200, 800]. A scaled view wider than the
			// field is centered instead.
			if (size.x <= halfFieldWidth)
			{
				center.x = Mathf.Clamp (center.x, field.center.x - halfFieldWidth + size.x, field.center.x + halfFieldWidth - size.x);
			}
			else
			{
				center.x = field.center.x;
			}
			float halfFieldHeight = Field.size.y * 0.5f;
			if (size.y <= halfFieldHeight)
			{
				center.y = Mathf.Clamp (center.y, field.center.y - halfFieldHeight + size.y, field.center.y + halfFieldHeight - size.y);
			}
			else
			{
				center.y = field.center.y;
			}
			view.center = center;
		}
		
		public Vector2 ViewVector (Vector2 vector)
		{
			Rect sv = ScaledView;
			// Returns the position relative to the scaled view's corner as a fraction of its size,
			// 0 to 1 inside it.
			Vector2 insv = vector - sv.position ;
			Vector2 normInSv = new Vector2(insv.x / sv.width, insv.y / sv.height);
			return normInSv;
		}
		
		public Vector2 FieldVector (Vector2 viewVector)
		{
			Rect scaledView = ScaledView;
			Rect v = View;
			v.position = Vector2.zero;
			// For example, with view size 1000 and scale 2, view vector (500, 250) normalises to
			// (0.5, 0.25). It then becomes (1000, 500) inside the 2000-wide scaled view and is
			// offset by that view's position.
			Vector2 normInView = new Vector2(viewVector.x / v.size.x, viewVector.y / v.size.y);
			Vector2 inScaledView = Vector2.Scale (scaledView.size, normInView);
			return inScaledView + scaledView.position;
		}
		
		public Rect ViewRect (Rect position)
		{
			Vector2 viewVector = ViewVector (position.center);
			Rect r = new Rect (position);
			r.center = Vector2.Scale (View.size, viewVector);
			Vector2 center = r.center;
			r.size /= Scale;
			r.center = center;
			return r;
		}
		
		public Rect ToView (Rect global)
		{
			return ViewRect (global);
		}
		
		public void CenterView ()
		{
			view.center = Field.center;
		}
	}
}
