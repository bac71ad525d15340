// Stand-in for the sprite-UI kit's POINTER_INFO: the pointer event handed to a control's input delegates.
public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        NO_CHANGE,
        PRESS,
        RELEASE,
        TAP,
        MOVE,
        MOVE_OFF,
        RELEASE_OFF
    }

    public INPUT_EVENT evt;
}
