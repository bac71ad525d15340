// Stand-in for the sprite-UI kit's IUIObject: what the kit's controls are known by; the game only passes them around.
public interface IUIObject
{
}
