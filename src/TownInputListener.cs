using AssemblyCSharp;
using UnityEngine;

public class TownInputListener : GameModeInputListener
{
	private Vector3 m_scrollAnchorScreenPos;
	private Vector3 m_cameraAnchorWorldPos;
	private bool m_isTrackingPress;
	private bool m_hasScrolled;

	public override InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
	{
		// Anything the base listener consumes never reaches the town handling below.
		InputEvent.EventResult result = base.ProcessInputEvent(inputEvent);
		if (result == InputEvent.EventResult.Consumed)
			return result;

		Player player = inputEvent.Player;

		switch (inputEvent.Action)
		{
			case InputEvent.EventAction.Command:
				Command.Id commandId = inputEvent.Data[0].CommandId;
				if (processCommonCommands(commandId, player))
				{
					result = InputEvent.EventResult.Consumed;
					break;
				}
				break;

			case InputEvent.EventAction.Press:
				// The anchors stay fixed for the whole gesture, so each drag is measured from the
				// press and not from the previous drag.
				m_scrollAnchorScreenPos = inputEvent.ScreenPosition;
				m_cameraAnchorWorldPos = inputEvent.WorldCamera.transform.position;
				m_isTrackingPress = true;
				m_hasScrolled = false;

				Actor subject = inputEvent.MapBase.FindActorUnderPoint(inputEvent.ScreenPosition, player);
				if (subject != null)
				{
					TownManager.Instance.BuildableControlAudio.SoundActiveOn.Play();
				}
				result = InputEvent.EventResult.Consumed;
				break;

			case InputEvent.EventAction.Drag:
				if (m_isTrackingPress)
				{
					Camera worldCamera = inputEvent.WorldCamera;
					MapBase mapBase = inputEvent.MapBase;
					// This is the pointer movement since the press, reversed: dragging right moves
					// the camera left, so the scene tracks the pointer.
					Vector3 screenOffset = m_scrollAnchorScreenPos - inputEvent.ScreenPosition;

					Vector3 cameraAnchorScreenPos = worldCamera.WorldToScreenPoint(m_cameraAnchorWorldPos);
					Vector3 newCameraScreenPos = cameraAnchorScreenPos + screenOffset;
					var newCameraPosition = worldCamera.ScreenToWorldPoint(newCameraScreenPos);

					// Clamp to fence
					var min = mapBase.SceneWorldBounds.min;
					var max = mapBase.SceneWorldBounds.max;
					// Only x and y are clamped to the scene bounds; z keeps the camera's depth.
					newCameraPosition.x = Mathf.Clamp(newCameraPosition.x, min.x, max.x);
					newCameraPosition.y = Mathf.Clamp(newCameraPosition.y, min.y, max.y);

					worldCamera.transform.position = newCameraPosition;
					m_hasScrolled = true;
					result = InputEvent.EventResult.Consumed;
				}
				break;

			case InputEvent.EventAction.Release:
			case InputEvent.EventAction.Tap:
			case InputEvent.EventAction.ReleaseOff:
				if (m_isTrackingPress)
				{
					float offsetFromAnchor = (m_scrollAnchorScreenPos - inputEvent.ScreenPosition).magnitude;
					// A gesture that scrolled still counts as a tap if it ended within the drag
					// threshold of where it began.
					bool isTap = (m_hasScrolled == false || (offsetFromAnchor < EZUIManager.Instance.dragThreshold));
					if (isTap)
					{
						Actor actor = inputEvent.MapBase.FindActorUnderPoint(inputEvent.ScreenPosition, player);
						if (actor != null)
						{
							TownManager.Instance.BuildableControlAudio.SoundActiveOff.Play();
							// Actors with no Buildable open the menu at once; an off-centre
							// buildable is handed to CenterOnScreenThenInteract instead.
							bool isBuildableCentered = (actor.Buildable == null || actor.Buildable.IsCenteredOnScreen());
							if (isBuildableCentered)
								TownManager.Instance.OpenRingMenu(player, actor);
							else
								actor.Buildable.CenterOnScreenThenInteract();
						}
					}
					// These are cleared even when no actor was hit, so further drags are ignored
					// until the next press.
					m_isTrackingPress = false;
					m_hasScrolled = false;
					result = InputEvent.EventResult.Consumed;
				}
				break;
		}

		return result;
	}
}
