// Stand-in for FingerGestures: the static gesture events, raised by the host's input commands.
using UnityEngine;

public static class FingerGestures
{
	public delegate void PinchEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
	public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);
	public delegate void TapEventHandler(Vector2 fingerPos);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);

	public static event PinchEventHandler OnPinchBegin;
	public static event PinchMoveEventHandler OnPinchMove;
	public static event TapEventHandler OnTap;
	public static event TapEventHandler OnDoubleTap;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;

	public static void RaisePinchBegin(Vector2 p1, Vector2 p2) { if (OnPinchBegin != null) OnPinchBegin(p1, p2); }
	public static void RaisePinchMove(Vector2 p1, Vector2 p2, float delta) { if (OnPinchMove != null) OnPinchMove(p1, p2, delta); }
	public static void RaiseTap(Vector2 p) { if (OnTap != null) OnTap(p); }
	public static void RaiseDoubleTap(Vector2 p) { if (OnDoubleTap != null) OnDoubleTap(p); }
	/// <summary>
	/// Both positions are the same point here; FingerGestures reports a drag only once the finger
	/// has moved past a tolerance, so there they differ.
	/// </summary>
	public static void RaiseDragBegin(Vector2 p) { if (OnFingerDragBegin != null) OnFingerDragBegin(0, p, p); }
	public static void RaiseDragMove(Vector2 p, Vector2 delta) { if (OnFingerDragMove != null) OnFingerDragMove(0, p, delta); }
	public static void RaiseDragEnd(Vector2 p) { if (OnFingerDragEnd != null) OnFingerDragEnd(0, p); }
}
