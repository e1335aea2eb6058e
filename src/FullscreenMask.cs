/*
 * Both OnPopulateMesh overloads clear the mesh, so this Graphic draws nothing but still covers its
 * rect.
 */
using UnityEngine.UI;

//フルスクリーンで操作を奪うもの
public class FullscreenMask : Graphic
{

	protected override void OnPopulateMesh (UnityEngine.Mesh m)
	{
		m.Clear ();
	}

	// Unity5.2betaから推奨。
	// いままでユーザ（今回の場合は自分自身）がUI.Graphicのメソッドを呼び出しても、
	// 内部でOnPopulateMesh(Mesh)が呼ばれていたが（Obsolete Message）今後はこっち。
	protected override void OnPopulateMesh (VertexHelper vh)
	{
		vh.Clear ();
	}
}
