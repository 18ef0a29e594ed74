// Stand-in for NGUI 2.x's UIDragPanelContents: passes the presses and drags on its object to the draggable panel above it.
using System;
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	// The panel moved (the nearest one above when none is set).
	[NonSerialized] public UIDraggablePanel draggablePanel;

	void Start() { if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject); }

	void OnPress(bool pressed)
	{
		if (draggablePanel == null) Start();
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null) draggablePanel.Drag(delta);
	}
}
