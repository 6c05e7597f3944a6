/*
 * Outlines a UI graphic by drawing eight shifted, tinted copies of its mesh beneath the original.
 * When the mesh is rebuilt, ModifyMesh reads the vertex stream and runs eight shadow passes: four
 * diagonals and four along the axes. Each pass turns the current original vertices into an offset
 * copy and appends fresh originals after them. The property setters mark the graphic's vertices
 * dirty, which triggers that rebuild.
 */
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Effects/Extensions/Nicer Outline")]
	public class NicerOutline : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get
			{
				return m_EffectColor;
			}
			set
			{
				m_EffectColor = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public Vector2 effectDistance
		{
			get
			{
				return m_EffectDistance;
			}
			set
			{
				// Each axis is clamped to -600..600, so (700, -5) is stored as (600, -5). The mesh
				// is redone only when the stored value actually changes.
				if (value.x > 600f)
				{
					value.x = 600f;
				}
				if (value.x < -600f)
				{
					value.x = -600f;
				}
				if (value.y > 600f)
				{
					value.y = 600f;
				}
				if (value.y < -600f)
				{
					value.y = -600f;
				}
				if (m_EffectDistance != value)
				{
					m_EffectDistance = value;
					if (graphic != null)
					{
						graphic.SetVerticesDirty();
					}
				}
			}
		}

		public bool useGraphicAlpha
		{
			get
			{
				return m_UseGraphicAlpha;
			}
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			// Doubling the count leaves room for the copies appended below without growing the
			// list during the loop.
			int neededCapacity = verts.Count * 2;
			if (verts.Capacity < neededCapacity)
			{
				verts.Capacity = neededCapacity;
			}
			// Each vertex in start..end is appended unchanged at the end, then its own slot is
			// shifted and recolored. The range becomes outline, and the appended copies become the
			// originals for the next pass.
			for (int i = start; i < end; i++)
			{
				UIVertex item = verts[i];
				verts.Add(item);
				Vector3 position = item.position;
				position.x += x;
				position.y += y;
				item.position = position;
				Color32 outlineColor = color;
				if (m_UseGraphicAlpha)
				{
					// Uses integer math that truncates: outline alpha 200 on a vertex with alpha
					// 128 gives 200 × 128 / 255 = 100.
					outlineColor.a = (byte)((outlineColor.a * verts[i].color.a) / 255);
				}
				item.color = outlineColor;
				verts[i] = item;
			}
		}

		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int neededCapacity = verts.Count * 2;
			if (verts.Capacity < neededCapacity)
			{
				verts.Capacity = neededCapacity;
			}
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			List<UIVertex> list = new List<UIVertex>();
			vh.GetUIVertexStream(list);
			Text component = GetComponent<Text>();
			float bestFitScale = 1f;
			if (component && component.resizeTextForBestFit)
			{
				// For best-fit Text the offset shrinks with the chosen size: a size of 20 used
				// with a maximum of 41 gives 0.5, so distance (1, -1) becomes (0.5, -0.5).
				bestFitScale = (float)component.cachedTextGenerator.fontSizeUsedForBestFit / (component.resizeTextMaxSize - 1);
			}
			float x = effectDistance.x * bestFitScale;
			float y = effectDistance.y * bestFitScale;
			int start = 0;
			int count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, x, y);
			// Moving start past the finished outline makes the next pass work only on the
			// originals appended last. After eight passes the list holds nine times the vertices,
			// with the originals last and so drawn on top.
			start = count;
			count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, x, -y);
			start = count;
			count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, -x, y);
			start = count;
			count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, -x, -y);
			start = count;
			count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, x, 0f);
			start = count;
			count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, -x, 0f);
			start = count;
			count = list.Count;
			ApplyShadow(list, effectColor, start, list.Count, 0f, y);
			start = count;
			ApplyShadow(list, effectColor, start, list.Count, 0f, -y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(list);
		}
	}
}
