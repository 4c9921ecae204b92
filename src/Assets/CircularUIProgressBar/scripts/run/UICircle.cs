/*
 * Draws a filled disc or a ring arc as a UI graphic, sweeping one quad per degree up to
 * fillPercent of a full turn. SetPercent stores the percent and marks the vertices dirty, so
 * OnPopulateMesh rebuilds the mesh. Update keeps thikness between 0 and half the rect width, in
 * edit mode as well as in play.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UICircle : Graphic {

	[Range(0,100)]
	public int fillPercent;

	public bool fill = true;

	public int thikness = 5;

	public void SetPercent( int TmpPercent)
	{
		fillPercent = TmpPercent;

		SetVerticesDirty ();
	}

	void Update()
	{
		thikness = (int)Mathf.Clamp(thikness, 0, rectTransform.rect.width / 2);
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		// The radius comes out negative for a pivot x above zero: pivot 0.5 and width 100 give
		// outer = -50, and with thikness 5 inner = -45, so the sweep starts at the left edge (-50,
		// 0).
		float outer = -rectTransform.pivot.x * rectTransform.rect.width;

		float inner = -rectTransform.pivot.x * rectTransform.rect.width + thikness;

		vh.Clear();

		UIVertex vert = UIVertex.simpleVert;
		vert.color = color;

		// 第一个定点
		Vector2 prePos = Vector2.zero;

		// 上一次定点的后侧
		Vector2 pre2Pos = Vector2.zero;

		// 当前所处百分比(0~1)
		float currPercent = fillPercent / 100f;

		// 每次划分的段数
		int segments = (int)(361 * currPercent);

		// Each quad spans one degree: fillPercent 25 gives (int)(361 * 0.25) = 90 segments, and
		// 100 gives 361, covering 0 to 360 degrees.
		for (int i = 0; i < segments; i++)
		{
			UIVertex[] vertexs = new UIVertex[4];

			// 转弧度
			float rad = Mathf.Deg2Rad * i;

			// cos
			float c =  Mathf.Cos(rad);

			// sin
			float s =  Mathf.Sin(rad);

			// 内侧外侧定点x
			float xO = outer * c;
			float xI = inner * c;

			vert.position = prePos;
			vertexs[0] = vert;

			prePos = new Vector2(outer * c, outer * s);

			vert.position = prePos;
			vertexs[1] = vert;

			// Filled mode closes each slice at the centre; otherwise the quad joins the current
			// and previous inner and outer points into a band.
			if (fill)
			{
				vert.position = Vector2.zero;
				vertexs[2] = vert;
				vertexs[3] = vert;
			}
			else
			{
				vert.position = new Vector2(inner * c, inner * s);
				vertexs[2] = vert;
				vert.position = pre2Pos;
				vertexs[3] = vert;
				pre2Pos = new Vector2(inner * c, inner * s);
			}

			vh.AddUIVertexQuad(vertexs);
		}
	}

}
